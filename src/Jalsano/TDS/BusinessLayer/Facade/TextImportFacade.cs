/*
 * Replaces the stored parked amounts of an import inside one transaction. It first deletes the
 * rows of every branch and month the import touches, then inserts each amount, and commits only if
 * every command succeeds. Any failure is written to standard error and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;
using Npgsql;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class TextImportFacade
    {
        /// <summary>
        /// Saves the parked amounts of an import in place of those saved before for the same branches and months.
        /// </summary>
        public bool ImportParkedAmountCB(List<ParkedAmount> parkedAmounts)
        {
            try
            {
                using (NpgsqlConnection connection = DB.OpenConnection())
                using (NpgsqlTransaction transaction = connection.BeginTransaction())
                {
                    // Distinct on the anonymous branch-and-month pair drops repeats, so three
                    // amounts for branch 5 in one month cause a single delete.
                    foreach (var month in parkedAmounts.Select(amount => new { amount.BranchID, amount.MonthYear }).Distinct())
                    {
                        using (NpgsqlCommand command = DB.CreateCommand(connection, "DELETE FROM PARKEDAMOUNT WHERE BRANCHID = @p0 AND MONTHYEAR = @p1", month.BranchID, month.MonthYear))
                            command.ExecuteNonQuery();
                    }
                    // Inserts run only after all deletes; interleaving them would delete rows just
                    // inserted for the same branch and month.
                    foreach (ParkedAmount amount in parkedAmounts)
                    {
                        using (NpgsqlCommand command = DB.CreateCommand(connection, "INSERT INTO PARKEDAMOUNT (BRANCHID, MONTHYEAR, F1FORMTYPE, F1ACCOUNTNUMBER, F1AMOUNT) VALUES (@p0, @p1, @p2, @p3, @p4)",
                            amount.BranchID, amount.MonthYear, amount.F1FormType, amount.F1AccountNumber, (decimal)amount.F1Amount))
                            command.ExecuteNonQuery();
                    }
                    // Disposing the transaction without this commit rolls back every delete and
                    // insert.
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ImportParkedAmountCB failed: " + ex.Message);
                return false;
            }
        }
    }
}
