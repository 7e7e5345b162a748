using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F003_ImportFacade
    {
        public int GetBranchID(string branchCode)
        {
            throw new NotImplementedException("J10");
        }
    }
}
