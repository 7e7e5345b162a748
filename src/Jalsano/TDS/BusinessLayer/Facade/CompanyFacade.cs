/*
 * Loads company branches from COMPANYBRANCH: one shared SELECT gets a WHERE or ORDER BY appended,
 * ToBranches maps each row to a CompanyBranch, and the import list then narrows these to ID and
 * code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class CompanyFacade
    {
        private const string SelectBranches = "SELECT BRANCHID, BRANCHCODE, BRANCHNAME, PAN, ADDRESS1, ADDRESS2, ADDRESS3, ADDRESS4, CITY FROM COMPANYBRANCH";

        public CompanyBranch GetCompanyBranch(int branchID)
        {
            // An unknown ID yields a new, empty CompanyBranch rather than null, so callers can
            // read its properties without a null check.
            return ToBranches(DB.ExecuteDataTable(SelectBranches + " WHERE BRANCHID = @p0", branchID)).FirstOrDefault() ?? new CompanyBranch();
        }

        public List<CompanyBranch> GetCompanyBranchesDetail()
        {
            return ToBranches(DB.ExecuteDataTable(SelectBranches + " ORDER BY BRANCHID"));
        }

        public List<UserBranch> GetAllBranchesForImport()
        {
            // Reuses the full list, so branches come in BRANCHID order.
            return GetCompanyBranchesDetail().Select(branch => new UserBranch { BranchID = branch.ID, BranchCode = branch.Code }).ToList();
        }

        private static List<CompanyBranch> ToBranches(DataTable table)
        {
            // Field<string> gives null for a DBNull cell, so missing address parts come back as
            // null, not empty.
            return table.AsEnumerable().Select(row => new CompanyBranch
            {
                ID = row.Field<int>("BRANCHID"),
                Code = row.Field<string>("BRANCHCODE"),
                Name = row.Field<string>("BRANCHNAME"),
                PAN = row.Field<string>("PAN"),
                Address1 = row.Field<string>("ADDRESS1"),
                Address2 = row.Field<string>("ADDRESS2"),
                Address3 = row.Field<string>("ADDRESS3"),
                Address4 = row.Field<string>("ADDRESS4"),
                City = row.Field<string>("CITY")
            }).ToList();
        }
    }
}
