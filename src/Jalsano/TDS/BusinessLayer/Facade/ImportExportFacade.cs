using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ImportExportFacade
    {
        public bool DeleteExistingSalaryDetailsDeducteeWise(int deducteeID, bool deleteAll, string branchIDs, string deducteeIDs)
        {
            throw new NotImplementedException("J10");
        }

        public DataTable GetSalaryDetailsForImport(int deducteeID, string branchIDs)
        {
            throw new NotImplementedException("J10");
        }

        public bool UpdateCurReqForNew(int branchID)
        {
            throw new NotImplementedException("J10");
        }

        public string UpdateEmpSerialNoBranchwise()
        {
            throw new NotImplementedException("J10");
        }

        public bool UpdateEmployeeDetail(DataTable employees, int deducteeID, bool updateAll, string branchIDs)
        {
            throw new NotImplementedException("J10");
        }

        public bool UpdateSalaryDetail(DataTable salaryDetails, int deducteeID, string branchIDs)
        {
            throw new NotImplementedException("J10");
        }
    }
}
