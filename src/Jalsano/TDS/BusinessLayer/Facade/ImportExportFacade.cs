using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ImportExportFacade
    {
        private const string InBranches = "BRANCHID::text = ANY(string_to_array(@p1, ','))";

        /// <summary>
        /// Removes the salary details of the deductees (the one given, or those of the comma-joined list) in the branches:
        /// with deleteAll the salary details themselves, otherwise only their Chapter VI-A, section 16 and section 10 rows.
        /// </summary>
        public bool DeleteExistingSalaryDetailsDeducteeWise(int deducteeID, bool deleteAll, string branchIDs, string deducteeIDs)
        {
            string salaryDetails = "SELECT SALARYDETAILID FROM SALARYDETAIL WHERE " + InBranches + " AND (DEDUCTEEID = @p0 OR DEDUCTEEID::text = ANY(string_to_array(@p2, ',')))";
            if (deleteAll)
            {
                DB.ExecuteNonQuery("DELETE FROM SALARYDETAIL WHERE SALARYDETAILID IN (" + salaryDetails + ")", deducteeID, branchIDs ?? string.Empty, deducteeIDs ?? string.Empty);
            }
            else
            {
                foreach (string table in new[] { "CHAPTERVIADETAIL", "SECTION16DETAIL", "SECTION10DETAIL" })
                {
                    DB.ExecuteNonQuery("DELETE FROM " + table + " WHERE SALARYDETAILID IN (" + salaryDetails + ")", deducteeID, branchIDs ?? string.Empty, deducteeIDs ?? string.Empty);
                }
            }
            return true;
        }

        /// <summary>
        /// The salary details of the branches (or of the one deductee given), with the employee's reference number.
        /// </summary>
        public DataTable GetSalaryDetailsForImport(int deducteeID, string branchIDs)
        {
            return DB.ExecuteDataTable(
                "SELECT S.SALARYDETAILID, S.DEDUCTEEID, S.BRANCHID, coalesce(D.REFERENCENO, '') AS REFERENCENO FROM SALARYDETAIL S " +
                "JOIN DEDUCTEE D ON D.DEDUCTEEID = S.DEDUCTEEID WHERE (@p0 = 0 OR S.DEDUCTEEID = @p0) AND S." + InBranches + " ORDER BY S.SALARYDETAILID",
                deducteeID, branchIDs ?? string.Empty);
        }

        /// <summary>
        /// Hands the branch's salary import to the import queue: its current request ends and a new one waits (status 1, under progress).
        /// </summary>
        public bool UpdateCurReqForNew(int branchID)
        {
            DB.ExecuteNonQuery("UPDATE IMPORTSTATUS SET ISREQUESTACTIVE = false WHERE BRANCHID = @p0 AND ISREQUESTACTIVE; " +
                "INSERT INTO IMPORTSTATUS (BRANCHID, ISVALID, ISREQUESTACTIVE, CURSTATUS) VALUES (@p0, true, true, 1)", branchID);
            return true;
        }

        /// <summary>
        /// Numbers the employees of each branch from 1 on, in the order of their serial numbers; gives "False" (no error).
        /// </summary>
        public string UpdateEmpSerialNoBranchwise()
        {
            DB.ExecuteNonQuery(
                "UPDATE EMPLOYEE E SET SERIALNUMBER = N.SERIALNUMBER FROM (SELECT M.EMPLOYEEID, row_number() OVER (PARTITION BY D.BRANCHID " +
                "ORDER BY M.SERIALNUMBER, M.EMPLOYEEID)::integer AS SERIALNUMBER FROM EMPLOYEE M JOIN DEDUCTEE D ON D.DEDUCTEEID = M.DEDUCTEEID) N " +
                "WHERE E.EMPLOYEEID = N.EMPLOYEEID");
            return bool.FalseString;
        }

        /// <summary>
        /// Writes the employees' details (a row each, by DeducteeID) into their deductee and employee rows.
        /// </summary>
        public bool UpdateEmployeeDetail(DataTable employees, int deducteeID, bool updateAll, string branchIDs)
        {
            foreach (DataRow row in employees.Rows)
            {
                DB.ExecuteNonQuery(
                    "WITH D AS (UPDATE DEDUCTEE SET ADDRESS1 = @p1, ADDRESS2 = @p2, ADDRESS3 = @p3, ADDRESS4 = @p4, CITY = @p5, STATEID = @p6, PINCODE = @p7, " +
                    "PARTB = @p8, PARTC = @p9 WHERE DEDUCTEEID = @p0) UPDATE EMPLOYEE SET DESIGNATION = @p10, GENDER = @p11, SENIORCITIZEN = @p12, " +
                    "EMPLOYMENTFROM = @p13, EMPLOYMENTTO = @p14 WHERE DEDUCTEEID = @p0",
                    row["DeducteeID"], row["Address1"], row["Address2"], row["Address3"], row["Address4"], row["Address5"], row["StateID"], row["PinCode"],
                    row["PhoneNumber"], row["EmailAddress"], row["Designation"], row["Gender"], row["SeniorCitizen"], row["EmploymentFrom"], row["EmploymentTo"]);
            }
            return true;
        }

        /// <summary>
        /// Writes the salary details (a row each, by SalaryDetailID) into SALARYDETAIL, whose columns are named as theirs.
        /// </summary>
        public bool UpdateSalaryDetail(DataTable salaryDetails, int deducteeID, string branchIDs)
        {
            string[] columns = salaryDetails.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();
            string sql = "UPDATE SALARYDETAIL SET " + string.Join(", ", columns.Select((column, i) => column + " = @p" + i).Skip(1)) + " WHERE SALARYDETAILID = @p0";
            foreach (DataRow row in salaryDetails.Rows)
            {
                DB.ExecuteNonQuery(sql, row.ItemArray);
            }
            return true;
        }
    }
}
