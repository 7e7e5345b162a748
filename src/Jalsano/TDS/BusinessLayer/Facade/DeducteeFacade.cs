using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeducteeFacade
    {
        public DataTable GetDeducteeIDBasedonReferenceAndBranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            throw new NotImplementedException("J4");
        }

        public DataTable GetDeducteeIDBasedonNamePanAndbranch(string branchCodes, string referenceNos, bool withNonEmployee)
        {
            throw new NotImplementedException("J5");
        }

        public DataTable GetDeducteeIDBasedonNamePanF005(string branchCodes, bool withEmployee)
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetEmployeeMaxPanRef()
        {
            throw new NotImplementedException("J6");
        }

        public DataTable GetEmployeeSerialNo(string branchCodes)
        {
            throw new NotImplementedException("J6");
        }

        public List<Employee> GetEmployeesDetail(int deducteeID, string branchIDs)
        {
            throw new NotImplementedException("J10");
        }

        public string GetMaxBranchidsPanReference(string branchIDs)
        {
            throw new NotImplementedException("J10");
        }
    }
}
