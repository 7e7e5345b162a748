using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F011_ImportFacade
    {
        /// <summary>
        /// The salary deductions that the daily salary import writes into DEDUCTIONDETAIL's columns by position:
        /// serial number first, then 1, the quarter, the branch ID, the form, the deductee ID; the tax deducted 16th,
        /// the payment date 18th.
        /// </summary>
        internal const string SalaryDeductions =
            "WITH SALARYDEDUCTION AS MATERIALIZED (SELECT X.DEDUCTEECODE AS SERIALNO, X.FINANCIALPERIOD AS QUARTER, B.BRANCHCODE, X.FORMTYPE AS FORMID, X.QUARTER AS DEDUCTEEID, " +
            "X.IDDETAILS::numeric AS TAXDEDUCTED, X.RATE::timestamp AS PAYMENTDATE FROM DEDUCTIONDETAIL X JOIN COMPANYBRANCH B ON B.BRANCHID::text = X.SERIALNO " +
            "WHERE X.BRANCHID IS NULL AND X.SERIALNUMBER IS NULL) ";

        /// <summary>
        /// Branch code and form of the salary deductions that the branches already have for the month, with their count.
        /// </summary>
        public DataTable GetDeductionCount(string branchCodes, int month)
        {
            return DB.ExecuteDataTable(SalaryDeductions +
                "SELECT BRANCHCODE, FORMID, count(*)::integer AS DEDUCTIONCOUNT FROM SALARYDEDUCTION " +
                "WHERE BRANCHCODE = ANY(string_to_array(@p0, ',')) AND extract(month FROM PAYMENTDATE) = @p1 GROUP BY BRANCHCODE, FORMID",
                branchCodes, month);
        }

        /// <summary>
        /// The deductees of the branches that have the reference numbers.
        /// </summary>
        public DataTable GetExistingDeducteesF011(string branchCodes, string referenceNos)
        {
            return new DeducteeFacade().GetDeducteeIDBasedonNamePanAndbranch(branchCodes, referenceNos, true);
        }

        /// <summary>
        /// The deductees of the branches that have one of the names and one of the PANs.
        /// </summary>
        public DataTable GetExistingDeducteesF011BasedOnNamePan(string branchCodes, string names, string pans)
        {
            return DB.ExecuteDataTable(
                "SELECT D.DEDUCTEEID, B.BRANCHCODE, D.DEDUCTEENAME AS NAME, D.DEDUCTEEPAN AS PAN, D.REFERENCENO FROM DEDUCTEE D JOIN COMPANYBRANCH B ON B.BRANCHID = D.BRANCHID " +
                "WHERE B.BRANCHCODE = ANY(string_to_array(@p0, ',')) AND D.DEDUCTEENAME = ANY(string_to_array(@p1, ',')) AND D.DEDUCTEEPAN = ANY(string_to_array(@p2, ','))",
                branchCodes, names, pans);
        }

        /// <summary>
        /// For each of the branches and forms, the last serial number of the quarter's salary deductions.
        /// </summary>
        public DataTable GetTextFilesDeductionSerialNo(string branchCodes, int quarter)
        {
            return DB.ExecuteDataTable(SalaryDeductions +
                "SELECT BRANCHCODE, FORMID, max(SERIALNO) AS SERIALNO FROM SALARYDEDUCTION " +
                "WHERE BRANCHCODE = ANY(string_to_array(@p0, ',')) AND QUARTER = @p1 GROUP BY BRANCHCODE, FORMID",
                branchCodes, quarter);
        }

        /// <summary>
        /// Updates the existing deductees with the details given for their branch and reference number: name, PAN and
        /// address, and for employees the employment period, gender and senior citizenship.
        /// </summary>
        public bool UpdateExistingDeducteesF011(DataTable deductees, DataTable existingDeductees, bool isEmployee)
        {
            foreach (DataRow deductee in deductees.Rows)
            {
                foreach (DataRow existing in existingDeductees.AsEnumerable().Where(row => row.Field<string>("BRANCHCODE") == Common.ConvertToString(deductee["BranchCode"])
                    && string.Equals(row.Field<string>("REFERENCENO"), Common.ConvertToString(deductee["ReferenceNo"]), StringComparison.OrdinalIgnoreCase)))
                {
                    int deducteeID = existing.Field<int>("DEDUCTEEID");
                    DB.ExecuteNonQuery(
                        "UPDATE DEDUCTEE SET DEDUCTEENAME = @p1, DEDUCTEEPAN = @p2, ADDRESS1 = @p3, ADDRESS2 = @p4, ADDRESS3 = @p5, ADDRESS4 = @p6, CITY = @p7, " +
                        "STATEID = coalesce(nullif(@p8, '')::integer, STATEID), PINCODE = @p9 WHERE DEDUCTEEID = @p0",
                        deducteeID, deductee["Name"], deductee["Pan"], deductee["Address1"], deductee["Address2"], deductee["Address3"], deductee["Address4"],
                        deductee["City"], Common.ConvertToString(deductee["StateCode"]), deductee["PinCode"]);
                    if (isEmployee)
                    {
                        DB.ExecuteNonQuery(
                            "UPDATE EMPLOYEE SET EMPLOYMENTFROM = nullif(@p1, '')::timestamp, EMPLOYMENTTO = nullif(@p2, '')::timestamp, GENDER = @p3, SENIORCITIZEN = @p4 WHERE DEDUCTEEID = @p0",
                            deducteeID, Common.ConvertToString(deductee["EmploymentFrom"]), Common.ConvertToString(deductee["EmploymentTo"]), deductee["Gender"], deductee["IsSeniorCitizen"]);
                    }
                }
            }
            return true;
        }
    }
}
