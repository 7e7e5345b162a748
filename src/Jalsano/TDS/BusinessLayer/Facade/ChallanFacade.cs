using System;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class ChallanFacade
    {
        /// <summary>
        /// Whether the branch's form is locked in Bulk Challan for the quarter.
        /// </summary>
        public bool LockUnlock(int branchID, int formID, int quarter)
        {
            return DB.ExecuteScalar("SELECT 1 FROM CHALLANLOCK WHERE BRANCHID = @p0 AND FORMID = @p1 AND QUARTER = @p2 AND ISLOCKED", branchID, formID, quarter) != null;
        }
    }
}
