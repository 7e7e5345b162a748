/*
 * Reads and writes rows of the BANK table, mapping them to and from Bank objects by column name.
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
    public class BankFacade
    {
        public List<Bank> GetBanksDetail()
        {
            // Rows come back in BANKID order; Field<int> throws if BANKID is null.
            return DB.ExecuteDataTable("SELECT BANKID, BANKNAME, BRANCHNAME, BANKCODE FROM BANK ORDER BY BANKID").AsEnumerable()
                .Select(row => new Bank { BankId = row.Field<int>("BANKID"), BankName = row.Field<string>("BANKNAME"), BranchName = row.Field<string>("BRANCHNAME"), BankCode = row.Field<string>("BANKCODE") })
                .ToList();
        }

        /// <summary>
        /// Adds the bank when its ID is not yet given (-1), else updates it.
        /// </summary>
        public bool SaveBankDetail(Bank bank)
        {
            // Any ID of zero or below inserts, so both -1 and an unset 0 count as new.
            if (bank.BankId <= 0)
            {
                DB.ExecuteNonQuery("INSERT INTO BANK (BANKNAME, BRANCHNAME, BANKCODE) VALUES (@p0, @p1, @p2)", bank.BankName, bank.BranchName, bank.BankCode);
            }
            else
            {
                // The ID is passed first so that it binds to @p0, and the other values fill @p1 to
                // @p3 in order.
                DB.ExecuteNonQuery("UPDATE BANK SET BANKNAME = @p1, BRANCHNAME = @p2, BANKCODE = @p3 WHERE BANKID = @p0", bank.BankId, bank.BankName, bank.BranchName, bank.BankCode);
            }
            return true;
        }
    }
}
