using System;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class CommonFacade
    {
        /// <summary>
        /// Whether the e-return of the branch's form is generated for the quarter.
        /// </summary>
        public bool IsEReturnGenerated(int branchID, int formID, int quarter)
        {
            return DB.ExecuteScalar("SELECT 1 FROM ERETURN WHERE BRANCHID = @p0 AND FORMID = @p1 AND QUARTER = @p2", branchID, formID, quarter) != null;
        }
    }
}
