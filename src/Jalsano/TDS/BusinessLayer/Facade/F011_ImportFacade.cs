using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F011_ImportFacade
    {
        public DataTable GetDeductionCount(string branchCodes, int month)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetExistingDeducteesF011(string branchCodes, string referenceNos)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetExistingDeducteesF011BasedOnNamePan(string branchCodes, string names, string pans)
        {
            throw new NotImplementedException("J5");
        }

        public DataTable GetTextFilesDeductionSerialNo(string branchCodes, int quarter)
        {
            throw new NotImplementedException("J6");
        }

        public bool UpdateExistingDeducteesF011(DataTable deductees, DataTable existingDeductees, bool isEmployee)
        {
            throw new NotImplementedException("J6");
        }
    }
}
