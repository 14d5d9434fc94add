// Stand-in for the CMS's framework services: service locator, logging, admin check, languages,
// site definitions, scheduled jobs and the shell's menu types. Only what DALDAVEL and the example site call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Routing;
using EPiServer.Core;

namespace EPiServer.ServiceLocation
{
    public interface IServiceLocator
    {
        T GetInstance<T>();
    }

    /// <summary>The site sets it at start-up, before any add-on class is touched.</summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Current { get; private set; }
        public static void SetLocator(IServiceLocator locator) => Current = locator;
    }

    /// <summary>Hands out the single instance registered for each service type.</summary>
    public class InMemoryServiceLocator : IServiceLocator
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public InMemoryServiceLocator Add<T>(T instance) { services[typeof(T)] = instance; return this; }
        public T GetInstance<T>() => services.TryGetValue(typeof(T), out var s) ? (T)s : throw new InvalidOperationException("No instance of " + typeof(T).Name);
    }
}

namespace EPiServer.Logging
{
    public interface ILogger
    {
        void Error(string message, params object[] args);
        void Debug(string message, params object[] args);
    }

    /// <summary>Writes to standard error.</summary>
    public static class LogManager
    {
        class ConsoleLogger : ILogger
        {
            public void Error(string message, params object[] args) => Console.Error.WriteLine("ERROR " + message + " " + string.Join(" ", args));
            /// <summary>
            /// Debug discards the message in this stub, unlike the CMS logger, which writes it when
            /// debug logging is enabled.
            /// </summary>
            public void Debug(string message, params object[] args) { }
        }
        public static ILogger GetLogger() => new ConsoleLogger();
    }
}

namespace EPiServer.Security
{
    public static class PrincipalInfo
    {
        /// <summary>True for a signed-in user in the Administrators role.</summary>
        public static bool HasAdminAccess
        {
            get
            {
                IPrincipal user = HttpContext.Current?.User ?? Thread.CurrentPrincipal;
                return user?.Identity?.IsAuthenticated == true && user.IsInRole("Administrators");
            }
        }
    }
}

namespace EPiServer.DataAbstraction
{
    public class LanguageBranch
    {
        public LanguageBranch(CultureInfo culture) { Culture = culture; }
        public CultureInfo Culture { get; }
        public string LanguageID => Culture.Name;
        public string Name => Culture.EnglishName;
    }

    public interface ILanguageBranchRepository
    {
        IList<LanguageBranch> ListEnabled();
    }

    public class InMemoryLanguageBranchRepository : ILanguageBranchRepository
    {
        readonly List<LanguageBranch> enabled;
        public InMemoryLanguageBranchRepository(params string[] languageIds) { enabled = languageIds.Select(id => new LanguageBranch(new CultureInfo(id))).ToList(); }
        public IList<LanguageBranch> ListEnabled() => enabled.ToList();
    }

    public interface IContentTypeRepository { }
}

namespace EPiServer.Web
{
    public class SiteDefinition
    {
        /// <summary>The site matched to the current request; none outside a request.</summary>
        public static SiteDefinition Current { get; set; }
        public string Name { get; set; }
        public ContentReference RootPage { get; set; }
        public ContentReference StartPage { get; set; }
    }

    public interface ISiteDefinitionRepository
    {
        IEnumerable<SiteDefinition> List();
    }

    public class InMemorySiteDefinitionRepository : ISiteDefinitionRepository
    {
        readonly List<SiteDefinition> sites;
        public InMemorySiteDefinitionRepository(params SiteDefinition[] sites) { this.sites = sites.ToList(); }
        public IEnumerable<SiteDefinition> List() => sites;
    }
}

namespace EPiServer.PlugIn
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ScheduledPlugInAttribute : Attribute
    {
        public string DisplayName { get; set; }
    }
}

namespace EPiServer.Scheduler
{
    public abstract class ScheduledJobBase
    {
        public bool IsStoppable { get; protected set; }
        public virtual void Stop() { }
        public abstract string Execute();
    }
}

namespace EPiServer.Shell
{
    public static class Paths
    {
        /// <summary>The address of a resource of a module, e.g. /EPiServer/EPiServer.DALDAVEL/DALDAVELProjects.</summary>
        public static string ToResource(string moduleName, string path) => "/EPiServer/" + moduleName + "/" + path;
    }
}

namespace EPiServer.Shell.Navigation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MenuProviderAttribute : Attribute { }

    public interface IMenuProvider
    {
        IEnumerable<MenuItem> GetMenuItems();
    }

    public abstract class MenuItem
    {
        protected MenuItem(string text, string path) { Text = text; Path = path; }
        public string Text { get; }
        public string Path { get; }
        public string Url { get; protected set; }
        public int SortIndex { get; set; }
        public Func<RequestContext, bool> IsAvailable { get; set; } = request => true;
    }

    public class SectionMenuItem : MenuItem
    {
        public SectionMenuItem(string text, string path) : base(text, path) { }
    }

    public class UrlMenuItem : MenuItem
    {
        public UrlMenuItem(string text, string path, string url) : base(text, path) { Url = url; }
    }
}
