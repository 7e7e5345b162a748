using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class Form15GHImportFacade
    {
        /// <summary>
        /// The PANs of the deductees, keyed by the deductee's branch ID and the PAN ("101-ABCPD1234E").
        /// </summary>
        public Dictionary<string, string> GetAllPan()
        {
            return DB.ExecuteDataTable("SELECT DISTINCT BRANCHID, upper(trim(DEDUCTEEPAN)) AS PAN FROM DEDUCTEE WHERE trim(coalesce(DEDUCTEEPAN, '')) <> ''")
                .AsEnumerable().ToDictionary(row => row.Field<int>("BRANCHID") + "-" + row.Field<string>("PAN"), row => row.Field<string>("PAN"));
        }

        /// <summary>
        /// For each of the deductees, its last Form 15G (formType 1) or 15H (2) declaration of the quarter that has no
        /// income yet: the one that the incomes being imported belong to.
        /// </summary>
        public DataTable GetDetailIDBasedonDeducteeID(string deducteeIDs, int quarter, int formType)
        {
            string form = formType == 1 ? "FORM15G" : "FORM15H";
            return DB.ExecuteDataTable(
                "SELECT B.DEDUCTEEID, max(B.DETAILID) AS DETAILID FROM " + form + "BASIC B WHERE B.DEDUCTEEID::text = ANY(string_to_array(@p0, ',')) AND B.PERIODFROM = @p1 " +
                "AND NOT EXISTS (SELECT 1 FROM " + form + "INCOME I WHERE I.DETAILID = B.DETAILID) GROUP BY B.DEDUCTEEID",
                deducteeIDs, quarter);
        }

        /// <summary>
        /// ID and nature of income of each of the sections named.
        /// </summary>
        public DataTable GetSectionIDBasedonSectionName(string sectionNames)
        {
            return DB.ExecuteDataTable("SELECT SECTIONID, SECTIONNAME, DESCRIPTION FROM FORM15GHSECTION WHERE SECTIONNAME = ANY(string_to_array(@p0, ','))", sectionNames);
        }

        /// <summary>
        /// Counts, for the declarations of the form (1: 15G, 2: 15H) made since createdDate, the deductee's other
        /// declarations of the form and the income declared in them.
        /// </summary>
        public bool UpdateTotalNoOfForm(DateTime createdDate, int formType)
        {
            string form = formType == 1 ? "FORM15GBASIC" : "FORM15HBASIC";
            DB.ExecuteNonQuery(
                "UPDATE " + form + " B SET TOTALNOOFFORM = (SELECT count(*) FROM " + form + " O WHERE O.DEDUCTEEID = B.DEDUCTEEID AND O.DETAILID <> B.DETAILID), " +
                "AGGREGATEAMT = (SELECT coalesce(sum(O.AMTTOINCPAID), 0) FROM " + form + " O WHERE O.DEDUCTEEID = B.DEDUCTEEID AND O.DETAILID <> B.DETAILID) WHERE B.MODIFYDATE >= @p0",
                createdDate);
            return true;
        }

        /// <summary>
        /// Sets the amount of income of the declarations of the form (1: 15G, 2: 15H) made since createdDate to the sum
        /// of their incomes.
        /// </summary>
        public bool UpdateAmtToIncomeAmt(DateTime createdDate, int formType)
        {
            string form = formType == 1 ? "FORM15G" : "FORM15H";
            DB.ExecuteNonQuery(
                "UPDATE " + form + "BASIC B SET AMTTOINCPAID = (SELECT coalesce(sum(I.INCOMEAMT), 0) FROM " + form + "INCOME I WHERE I.DETAILID = B.DETAILID) WHERE B.MODIFYDATE >= @p0",
                createdDate);
            return true;
        }

        /// <summary>
        /// The deductees of the branches that have the reference numbers.
        /// </summary>
        public DataTable GetExistingDeductees(string branchCodes, string referenceNos)
        {
            return new F005_ImportFacade().GetExistingDeductees(branchCodes, referenceNos);
        }

        /// <summary>
        /// Updates the existing deductees with the details given for their branch and reference number.
        /// </summary>
        public bool UpdateExistingDeductees(DataTable deductees, DataTable existingDeductees)
        {
            return new F005_ImportFacade().UpdateExistingDeductees(deductees, existingDeductees);
        }
    }
}
