using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ChallanFacade
    {
        public bool LockUnlock(int branchID, int formID, int quarter)
        {
            throw new NotImplementedException("J2");
        }
    }
}
