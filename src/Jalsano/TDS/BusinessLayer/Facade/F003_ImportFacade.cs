using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.DataLayer.DataObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class F003_ImportFacade
    {
        /// <summary>
        /// The ID of the branch of the given code, or -1 when there is none.
        /// </summary>
        public int GetBranchID(string branchCode)
        {
            object branchID = DB.ExecuteScalar("SELECT BRANCHID FROM COMPANYBRANCH WHERE BRANCHCODE = @p0", branchCode ?? string.Empty);
            return branchID == null ? -1 : Convert.ToInt32(branchID);
        }
    }
}
