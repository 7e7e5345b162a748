using System;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class DeductorFacade
    {
        /// <summary>
        /// State of the branch's deductor, 0 when the branch has none.
        /// </summary>
        public int GetDeductorState(int branchID)
        {
            return Common.ConvertToInt(DB.ExecuteScalar("SELECT STATEID FROM DEDUCTOR WHERE BRANCHID = @p0 ORDER BY QUARTER DESC, DEDUCTORID DESC LIMIT 1", branchID));
        }

        /// <summary>
        /// Number of the branch's deductors for the quarter.
        /// </summary>
        public int GetDeductorCount(int branchID, int quarter, bool isTDSDeductor)
        {
            return Common.ConvertToInt(DB.ExecuteScalar("SELECT count(*) FROM DEDUCTOR WHERE BRANCHID = @p0 AND QUARTER = @p1", branchID, quarter));
        }

        /// <summary>
        /// Number of the branch's deductors.
        /// </summary>
        public int GetDeductorCount(int branchID, bool isInterest)
        {
            return Common.ConvertToInt(DB.ExecuteScalar("SELECT count(*) FROM DEDUCTOR WHERE BRANCHID = @p0", branchID));
        }
    }
}
