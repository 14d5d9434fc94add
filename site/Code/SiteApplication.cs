// The example site's start-up: CMS services and sample content, routes to the add-on's controllers,
// controllers created through their constructors, and the sign-in stand-in.
using System;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Site
{
    public class SiteApplication : HttpApplication
    {
        protected void Application_Start()
        {
            SampleSite.Start();
            DependencyResolver.SetResolver(new ConstructorResolver());
            RouteTable.Routes.MapRoute("Site", "{action}", new { controller = "Site", action = "Index" }, new[] { "Site" });
            RouteTable.Routes.MapRoute("AddOn", "EPiServer/EPiServer.DALDAVEL/{controller}/{action}",
                new { action = "Index" }, new[] { "DALDAVEL.Controllers" });
        }

        /// <summary>Sign-in stand-in: every request is signed in as an administrator.</summary>
        protected void Application_AuthenticateRequest()
        {
            Context.User = new GenericPrincipal(new GenericIdentity("admin"), new[] { "Administrators" });
        }
    }

    /// <summary>
    /// Creates concrete classes as the CMS's container does: through their longest public constructor,
    /// each parameter created the same way.
    /// </summary>
    public class ConstructorResolver : IDependencyResolver
    {
        public object GetService(Type serviceType)
        {
            if (serviceType.IsAbstract || serviceType.IsInterface || serviceType.IsValueType || serviceType == typeof(string)) return null;
            var constructor = serviceType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null) return null;
            var arguments = constructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray();
            return arguments.Any(a => a == null) ? null : constructor.Invoke(arguments);
        }

        public System.Collections.Generic.IEnumerable<object> GetServices(Type serviceType) => Enumerable.Empty<object>();
    }
}
