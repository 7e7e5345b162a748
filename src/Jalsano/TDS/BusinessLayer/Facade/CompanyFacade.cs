using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class CompanyFacade
    {
        public CompanyBranch GetCompanyBranch(int branchID)
        {
            throw new NotImplementedException("J1");
        }

        public List<CompanyBranch> GetCompanyBranchesDetail()
        {
            throw new NotImplementedException("J2");
        }

        public List<UserBranch> GetAllBranchesForImport()
        {
            throw new NotImplementedException("J8");
        }
    }
}
