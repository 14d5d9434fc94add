using EPiServer.Security;
using System;
using System.Web.Mvc;

namespace DALDAVEL.Controllers
{

    /// <summary>
    /// DALDAVEL controller, this only includes DALDAVEL configuration and request management.
    /// </summary>
    public class DALDAVELController : Controller
    {
        /// <summary>
        /// Authorizes the <see cref="T:System.Web.Mvc.AuthorizationContext" />.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        /// <exception cref="UnauthorizedAccessException"></exception>
        protected override void OnAuthorization(AuthorizationContext filterContext)
        {
            // Every action of a derived controller needs CMS admin rights; the check runs before
            // any other authorization filter.
            if (!PrincipalInfo.HasAdminAccess)
            {
                // Throwing here, instead of setting a result on the filter context, stops the
                // request before the base check runs.
                throw new UnauthorizedAccessException();
            }

            base.OnAuthorization(filterContext);
        }
    }
}
