using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class SalaryDetailsFacade
    {
        /// <summary>
        /// The sections of the salary details: section 16, Chapter VI-A and section 10.
        /// </summary>
        public List<SalarySection> GetSalarySections()
        {
            return DB.ExecuteDataTable("SELECT SALARYSECTIONID, SECTIONNAME FROM SALARYSECTION ORDER BY SALARYSECTIONID").AsEnumerable()
                .Select(row => new SalarySection { SectionID = row.Field<int>("SALARYSECTIONID"), SectionName = row.Field<string>("SECTIONNAME") })
                .ToList();
        }

        /// <summary>
        /// The tax deducted from the employee in the salary deductions of the form.
        /// </summary>
        public Deduction GetTDSDetails(int deducteeID, int formID, bool isAuditTrial)
        {
            object taxDeducted = DB.ExecuteScalar(F011_ImportFacade.SalaryDeductions +
                "SELECT coalesce(sum(TAXDEDUCTED), 0) FROM SALARYDEDUCTION WHERE DEDUCTEEID = @p0 AND FORMID = @p1", deducteeID, formID);
            return new Deduction { TaxDeducted = Convert.ToDouble(taxDeducted) };
        }
    }
}
