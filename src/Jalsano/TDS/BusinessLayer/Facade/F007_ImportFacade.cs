using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F007_ImportFacade
    {
        public List<CountryCode> GetAllBankCountryCode()
        {
            return DB.ExecuteDataTable("SELECT COUNTRYID, BANKCOUNTRYCODE FROM BANKCOUNTRYCODE ORDER BY BANKCOUNTRYCODE").AsEnumerable()
                .Select(row => new CountryCode { CountryID = row.Field<int>("COUNTRYID"), BankCountryCode = row.Field<string>("BANKCOUNTRYCODE") })
                .ToList();
        }

        public DataTable GetCINTable(string challanIDs)
        {
            throw new NotImplementedException("J9");
        }

        public bool UpdateCINDetails(DataTable challans, string challanIDs)
        {
            throw new NotImplementedException("J9");
        }

        /// <summary>
        /// Brings the TDS of every salary detail up to date: the tax deducted in the employee's salary deductions (form 1),
        /// the total TDS with the previous employer's and the manual tax, and the tax payable rounded to tens.
        /// </summary>
        public bool UpdateTDSAmount()
        {
            DB.ExecuteNonQuery(
                "UPDATE SALARYDETAIL S SET INCOMETAXDEDUCTED = T.TAX, TOTALTDS = T.TOTAL, TAXPAYABLE = abs(round((S.NETTAXPAYABLE - T.TOTAL) / 10) * 10) " +
                "FROM (SELECT S2.SALARYDETAILID, coalesce(sum(NULLIF(D.TAXDEDUCTED, '')::numeric), 0) AS TAX, coalesce(S2.PREVEMPINCOMETAX, 0) + coalesce(S2.PREVEMPCESS, 0) + " +
                "coalesce(S2.MANUALINCOMETAX, 0) + coalesce(S2.MANUALCESS, 0) + coalesce(sum(NULLIF(D.TAXDEDUCTED, '')::numeric), 0) AS TOTAL FROM SALARYDETAIL S2 " +
                "LEFT JOIN DEDUCTIONDETAIL D ON D.DEDUCTEECODE = S2.DEDUCTEEID AND D.FORMTYPE = 1 GROUP BY S2.SALARYDETAILID) T WHERE T.SALARYDETAILID = S.SALARYDETAILID");
            return true;
        }
    }
}
