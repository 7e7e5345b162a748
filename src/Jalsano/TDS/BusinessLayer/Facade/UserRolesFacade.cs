/*
 * Builds a UserRoles object from the user's rows in USERFEATURE, adding one UserFeature per row
 * with its name and whether it is assigned.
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
    public class UserRolesFacade
    {
        /// <summary>
        /// The features assigned to the user.
        /// </summary>
        public UserRoles GetLicences(int userID)
        {
            UserRoles userRoles = new UserRoles();
            // A user with no rows gets a UserRoles with no features added, not null.
            foreach (DataRow row in DB.ExecuteDataTable("SELECT FEATURENAME, ISASSIGNED FROM USERFEATURE WHERE USERID = @p0", userID).Rows)
            {
                userRoles.Features.Add(new UserFeature { FeatureName = row.Field<string>("FEATURENAME"), IsAssigned = row.Field<bool>("ISASSIGNED") });
            }
            return userRoles;
        }
    }
}
