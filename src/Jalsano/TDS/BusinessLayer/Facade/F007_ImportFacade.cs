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

        /// <summary>
        /// The saved challans among the given comma-joined challan IDs.
        /// </summary>
        public DataTable GetCINTable(string challanIDs)
        {
            return DB.ExecuteDataTable("SELECT CHALLANID, BRANCHID, BSRCODE, BANKCHALLANNO, CHALLANPAIDDATE, BANKID FROM CHALLAN WHERE CHALLANID::text = ANY(string_to_array(@p0, ',')) ORDER BY CHALLANID", challanIDs);
        }

        /// <summary>
        /// Gives the listed challans the bank (and its BSR code), paid date and bank challan number of their CIN.
        /// </summary>
        public bool UpdateCINDetails(DataTable challans, string challanIDs)
        {
            try
            {
                DB.ExecuteNonQuery("UPDATE CHALLAN C SET BANKID = V.BANKID, BSRCODE = B.BANKCODE, CHALLANPAIDDATE = V.PAIDDATE, BANKCHALLANNO = V.CHALLANNO " +
                    "FROM unnest(@p1, @p2, @p3, @p4) AS V(CHALLANID, BANKID, PAIDDATE, CHALLANNO) JOIN BANK B ON B.BANKID = V.BANKID " +
                    "WHERE C.CHALLANID = V.CHALLANID AND C.CHALLANID::text = ANY(string_to_array(@p0, ','))",
                    challanIDs,
                    challans.AsEnumerable().Select(row => row.Field<int>("ChallanID")).ToArray(),
                    challans.AsEnumerable().Select(row => row.Field<int>("BankID")).ToArray(),
                    challans.AsEnumerable().Select(row => row.Field<DateTime>("ChallanPaidDate")).ToArray(),
                    challans.AsEnumerable().Select(row => row.Field<string>("BankChallanNumber")).ToArray());
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("UpdateCINDetails failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Brings the TDS of every salary detail up to date: the tax deducted in the employee's salary deductions (form 1),
        /// the total TDS with the previous employer's and the manual tax, and the tax payable rounded to tens.
        /// </summary>
        public bool UpdateTDSAmount()
        {
            DB.ExecuteNonQuery(F011_ImportFacade.SalaryDeductions +
                "UPDATE SALARYDETAIL S SET INCOMETAXDEDUCTED = T.TAX, TOTALTDS = T.TOTAL, TAXPAYABLE = abs(round((S.NETTAXPAYABLE - T.TOTAL) / 10) * 10) " +
                "FROM (SELECT S2.SALARYDETAILID, coalesce(sum(D.TAXDEDUCTED), 0) AS TAX, coalesce(S2.PREVEMPINCOMETAX, 0) + coalesce(S2.PREVEMPCESS, 0) + " +
                "coalesce(S2.MANUALINCOMETAX, 0) + coalesce(S2.MANUALCESS, 0) + coalesce(sum(D.TAXDEDUCTED), 0) AS TOTAL FROM SALARYDETAIL S2 " +
                "LEFT JOIN SALARYDEDUCTION D ON D.DEDUCTEEID = S2.DEDUCTEEID AND D.FORMID = 1 GROUP BY S2.SALARYDETAILID) T WHERE T.SALARYDETAILID = S.SALARYDETAILID");
            return true;
        }
    }
}
