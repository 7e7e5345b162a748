using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductionFacade
    {
        public DataTable GetTextFilesDeductionSerialNo(string branchCodes, int quarter)
        {
            throw new NotImplementedException("J4");
        }
    }
}
