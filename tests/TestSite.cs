// Test helpers: the sample site set up once as the site does, an emptied add-on database, a request
// context, model binding as MVC does it, and the configuration the admin saves.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using DALDAVEL.DALDAVELContext;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LinksBlock : BlockData
    {
        [CultureSpecific] public virtual string LinksHeading { get; set; }
        public virtual IList<ContentReference> Links { get; set; }
    }

    public static class TestSite
    {
        public static readonly string BaseUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SERVICE_PORT") ?? "5188");
        public const string ClientId = "daldavel-client", ClientSecret = "daldavel-secret", UserName = "translator@example.com", Password = "Passw0rd!";
        public const string StandardOption = "3f2c8a1e-0b5d-4c6f-9a7e-1d2b3c4d5e6f";
        public const int StartPage = 4, TeaserBlock = 3, AboutPage = 5;
        public static readonly IContentRepository Content = Site.SampleSite.Start();
        public static readonly int LinksBlock = SaveLinksBlock();

        /// <summary>A block of a type straight on BlockData, with a list of references beside its text.</summary>
        static int SaveLinksBlock()
        {
            var block = Content.GetDefault<LinksBlock>(new ContentReference(StartPage), Site.SampleSite.English);
            block.Name = "Useful links";
            block.LinksHeading = "Useful links";
            block.Links = new List<ContentReference> { new ContentReference(AboutPage) };
            return Content.Save((IContent)block, SaveAction.Publish, AccessLevel.NoAccess).ID;
        }

        /// <summary>
        /// The test folder is the application root that requests map ~/ into; EF runs on the private
        /// MariaDB, configured in code: under Mono, System.Web takes over the configuration files once
        /// loaded, so the test's own config file is not read.
        /// </summary>
        static TestSite()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            DbConfiguration.Loaded += (sender, e) => e.ReplaceService<IDbConnectionFactory>((factory, key) => new MariaDbConnections());
            DbConfiguration.SetConfiguration(new MariaDbEf.MariaDbConfiguration());
        }

        class MariaDbConnections : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString) => new MySqlConnector.MySqlConnection(
                "Server=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("DB_PORT") ?? "3307") + ";Database=daldavel;User ID=daldavel;Password=daldavel;SslMode=None");
        }

        /// <summary>Empties the add-on's tables and gives the test a fresh request by an administrator.</summary>
        public static void Reset()
        {
            using (var context = new DALDAVEL_DbContext())
                context.Database.ExecuteSqlCommand("DELETE FROM DALDAVELProjectDetails; DELETE FROM DALDAVELProject; DELETE FROM DALDAVELLanguageMappingConfigurations; " +
                    "DELETE FROM DALDAVELPageBlockPropertiesContentTypes; DELETE FROM DALDAVELTblPropertyDefinitions; DELETE FROM DALDAVELConfigurations");
            HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("default.aspx", "", new StringWriter()));
            HttpContext.Current.User = Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("admin"), new[] { "Administrators" });
        }

        public static DALDAVELRepository Repository() => new DALDAVELRepository(new DALDAVEL_DbContext());

        /// <summary>What the Configuration page saves: the stand-in's account, String and XhtmlString, en/fr/de mapped.</summary>
        public static DALDAVELConfigurations Configuration(string action = "Publish", string password = Password)
        {
            var types = Repository().GettblPropertiesDefinations();
            return new DALDAVELConfigurations
            {
                BaseUrl = BaseUrl, ClientID = ClientId, ClientSecret = ClientSecret, UserName = UserName, Password = password,
                SelectedTranslationActionType = action,
                SelectedID = new[] { "String", "XhtmlString" }.Select(n => types.First(t => t.Name == n).pkID).ToArray(),
                UnSelectedMapDALDAVELLanguageList = new[] { "en:en-US", "fr:fr-FR", "de:de-DE" }
                    .Select(m => new Language { EpiEnabledLanguageCode = m.Split(':')[0], SelectedLanguageCode = m.Split(':')[1] }).ToList(),
            };
        }

        public static void Configure(string action = "Publish")
        {
            var repository = Repository();
            repository.SaveConfigurations(Configuration(action), repository.GettblPropertiesDefinations());
        }

        /// <summary>The controller in the current request, as the site runs it.</summary>
        public static T InRequest<T>(T controller) where T : Controller
        {
            controller.ControllerContext = new ControllerContext(new HttpContextWrapper(HttpContext.Current), new RouteData(), controller);
            return controller;
        }

        /// <summary>Binds and validates a posted form into the action's model, as MVC does before calling the action.</summary>
        public static T Bind<T>(Controller controller, NameValueCollection form)
        {
            var context = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(T)),
                ModelState = controller.ModelState,
                ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture),
            };
            return (T)new DefaultModelBinder().BindModel(controller.ControllerContext, context);
        }

        public static NameValueCollection Form(params string[] pairs)
        {
            var form = new NameValueCollection();
            for (int i = 0; i < pairs.Length; i += 2) form.Add(pairs[i], pairs[i + 1]);
            return form;
        }
    }
}
