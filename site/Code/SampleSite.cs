// The example site's part of the CMS: sample content types, sample content, enabled languages and the
// service locator, set up before any add-on class is touched.
using System.Collections.Generic;
using System.Globalization;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;

namespace Site
{
    /// <summary>
    /// Each virtual property here is backed by an entry in Property because its type is in
    /// ContentFactory's map; a property of a type missing from that map would live only in the
    /// proxy's own field, so Clone, Save and CreateLanguageBranch would drop it.
    /// </summary>
    public class StartPage : PageData
    {
        [CultureSpecific] public virtual string Heading { get; set; }
        [CultureSpecific] public virtual XhtmlString MainBody { get; set; }
        [CultureSpecific] public virtual IList<string> Tags { get; set; }
        /// <summary>
        /// Without [CultureSpecific] this area is language-neutral, so CreateLanguageBranch copies
        /// it from the master branch into each new branch.
        /// </summary>
        public virtual ContentArea MainContentArea { get; set; }
    }

    public class StandardPage : PageData
    {
        [CultureSpecific] public virtual string Heading { get; set; }
        [CultureSpecific] public virtual XhtmlString MainBody { get; set; }
    }

    public abstract class SiteBlockData : BlockData { }

    public class TeaserBlock : SiteBlockData
    {
        [CultureSpecific] public virtual string TeaserHeading { get; set; }
        [CultureSpecific] public virtual string TeaserText { get; set; }
    }

    public static class SampleSite
    {
        /// <summary>
        /// Master language of all sample content, including the two system pages the repository
        /// creates in its constructor.
        /// </summary>
        public static readonly CultureInfo English = new CultureInfo("en");

        /// <summary>Registers the CMS services with fresh sample content and returns the content repository.</summary>
        public static IContentRepository Start()
        {
            // The constructor already holds SysRoot as id 1 and SysRecycleBin as id 2, so the
            // saves below get ids 3 (teaser), 4 (start) and 5 (about us).
            var repository = new InMemoryContentRepository(English);
            var root = new ContentReference(1);

            var teaser = repository.GetDefault<TeaserBlock>(root, English);
            teaser.Name = "Welcome teaser";
            teaser.TeaserHeading = "Read more";
            teaser.TeaserText = "Our services in short.";
            // The teaser must be saved before the start page, whose content area needs the id 3
            // returned here.
            var teaserLink = repository.Save((IContent)teaser, SaveAction.Publish, AccessLevel.NoAccess);

            var start = repository.GetDefault<StartPage>(root, English);
            start.Name = "Start";
            start.Heading = "Welcome";
            start.MainBody = new XhtmlString("<p>Hello and welcome to our site.</p>");
            start.Tags = new List<string> { "news", "about us" };
            start.MainContentArea = new ContentArea();
            start.MainContentArea.Items.Add(new ContentAreaItem { ContentLink = teaserLink });
            var startLink = repository.Save(start, SaveAction.Publish, AccessLevel.NoAccess);

            // Parented under the start page, so GetChildren of id 4 returns it and the content
            // page's walk reaches it.
            var about = repository.GetDefault<StandardPage>(startLink, English);
            about.Name = "About us";
            about.Heading = "About us";
            about.MainBody = new XhtmlString("<p>We are a small team.</p>");
            repository.Save(about, SaveAction.Publish, AccessLevel.NoAccess);

            // IContentTypeRepository is registered as null, so asking for it returns null rather
            // than throwing; fr and de are enabled although only English branches exist.
            ServiceLocator.SetLocator(new InMemoryServiceLocator()
                .Add<IContentRepository>(repository)
                .Add<IContentLoader>(repository)
                .Add<IContentTypeRepository>(null)
                .Add<ILanguageBranchRepository>(new InMemoryLanguageBranchRepository("en", "fr", "de"))
                .Add<ISiteDefinitionRepository>(new InMemorySiteDefinitionRepository(new SiteDefinition { Name = "Sample site", RootPage = root, StartPage = startLink })));
            return repository;
        }
    }
}
