using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F006_ImportFacade
    {
        public DataTable BranchTable()
        {
            throw new NotImplementedException("J5");
        }

        public DataTable GetNonEmployeeMaxPanReference()
        {
            throw new NotImplementedException("J4");
        }

        public DataTable SerialNoTable(string branchCodes)
        {
            throw new NotImplementedException("J4");
        }

        public Dictionary<string, string> GetAllPANRefNo()
        {
            throw new NotImplementedException("J6");
        }

        public Dictionary<string, string> GetAllPan()
        {
            throw new NotImplementedException("J6");
        }

        public List<string> BranchDeductorList(string branchCodes, short quarter)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetDeductorStateIDTable(string branchCode, short quarter)
        {
            throw new NotImplementedException("J6");
        }
    }
}
