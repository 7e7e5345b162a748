// STAND-IN for the sign-in service: it signs in the one user that Web.config names
// (appSettings SignInUserID, SignInIsSuperAdmin).
using System;
using System.Configuration;

namespace Jalsano.Framework.Security.Service
{
    public class AuthenticatedUser
    {
        public int UserID { get; set; }
        public bool IsSuperAdmin { get; set; }
    }

    public class AuthenticationService
    {
        public AuthenticationService()
        {
            AuthenticatedUser = new AuthenticatedUser
            {
                UserID = Convert.ToInt32(ConfigurationManager.AppSettings["SignInUserID"]),
                IsSuperAdmin = Convert.ToBoolean(ConfigurationManager.AppSettings["SignInIsSuperAdmin"])
            };
        }

        public AuthenticatedUser AuthenticatedUser { get; private set; }
    }
}
