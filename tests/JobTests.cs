/*
 * Runs the scheduled fetch job as the scheduler would, on projects created through
 * PageTests.CreateProject, and checks what it writes into the content repository. ChangeMaster
 * gives the English start page, teaser and links block a fresh stamp, so a translation written in
 * this run can be told apart from earlier ones; the expected translations are the source text with
 * a "[culture] " prefix. Reconfigure edits the single saved configuration between project creation
 * and the job run, so tests can change the language map or the credentials. Run returns the job's
 * status message, which tests compare directly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using DALDAVEL.DALDAVELScheduledJob;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using Newtonsoft.Json;
using Site;
using Xunit;

namespace Tests
{
    /// <summary>The translation job, run as the scheduler runs it, on projects made by the Create Project page.</summary>
    public class JobTests
    {
        public JobTests() { TestSite.Reset(); }

        /// <summary>
        /// Gives null when the content has no branch in that language, which tests use with ?. to
        /// check that nothing was written.
        /// </summary>
        static T Branch<T>(int id, string language) where T : IContent =>
            TestSite.Content.GetLanguageBranches<T>(new ContentReference(id)).FirstOrDefault(b => b.LanguageBranch() == language);

        /// <summary>Gives the master (English) branch new values, so a translation of them can be told from earlier ones.</summary>
        static string ChangeMaster()
        {
            // Eight hex digits of a new GUID make each stamp differ across tests and across rounds
            // within a test.
            var stamp = "Edition " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var page = (StartPage)TestSite.Content.Get<StartPage>(new ContentReference(TestSite.StartPage)).CreateWritableClone();
            page.Heading = stamp;
            // AccessLevel.NoAccess tells the content repository not to check the current user's
            // rights on this save.
            TestSite.Content.Save(page, SaveAction.Publish, AccessLevel.NoAccess);
            var block = (TeaserBlock)TestSite.Content.Get<TeaserBlock>(new ContentReference(TestSite.TeaserBlock)).CreateWritableClone();
            block.TeaserHeading = stamp;
            TestSite.Content.Save((IContent)block, SaveAction.Publish, AccessLevel.NoAccess);
            var links = (LinksBlock)TestSite.Content.Get<LinksBlock>(new ContentReference(TestSite.LinksBlock)).CreateWritableClone();
            links.LinksHeading = stamp;
            TestSite.Content.Save((IContent)links, SaveAction.Publish, AccessLevel.NoAccess);
            return stamp;
        }

        static string Run() => new DALDAVELFetchProjects().Execute();

        /// <summary>Updates the saved configuration with the given one, as the Configuration page does on a later save.</summary>
        static void Reconfigure(DALDAVEL.Entity.DALDAVELConfigurations update)
        {
            // Copying the ID of the one saved row makes the repository update it rather than add a
            // second row. Single throws if there is not exactly one.
            update.ID = TestSite.Repository().GetConfigurations().Single().ID;
            TestSite.Repository().UpdateConfigurations(update, TestSite.Repository().GettblPropertiesDefinations());
        }

        [Fact]
        public void Job_writes_each_target_file_into_the_mapped_language_branch_and_completes_the_project()
        {
            TestSite.Configure("Publish");
            var stamp = ChangeMaster();
            // Two target cultures over the start page and the teaser block, so the job must write
            // French and German branches of both.
            PageTests.CreateProject("Start and teaser", "fr-FR,de-DE", PageTests.StartNode, PageTests.TeaserNode);

            Assert.Equal("All projects fetched successfully", Run());

            var french = Branch<StartPage>(TestSite.StartPage, "fr");
            Assert.Equal("[fr-FR] " + stamp, french.Heading);
            // MainBody was not changed by ChangeMaster, so its translation is the original text
            // with the prefix. Of the tags, only "news" is expected to carry the prefix.
            Assert.Equal("[fr-FR] <p>Hello and welcome to our site.</p>", french.MainBody.ToString());
            Assert.Equal(new[] { "[fr-FR] news", "about us" }, french.Tags);
            Assert.Equal(VersionStatus.Published, ((ContentData)(IContent)french).Status);
            Assert.Equal("[de-DE] " + stamp, Branch<TeaserBlock>(TestSite.TeaserBlock, "de").TeaserHeading);
            Assert.Equal("[de-DE] Our services in short.", Branch<TeaserBlock>(TestSite.TeaserBlock, "de").TeaserText);

            // Local status 4 is the completed state. The remote status is polled up to 50 times,
            // 100 ms apart, about five seconds in all, before the final check.
            var project = TestSite.Repository().GetProjectDetails().Single();
            Assert.Equal(4, project.ProjectStatus);
            for (int i = 0; i < 50 && RemoteStatus(project.ProjectCreationId) != 4; i++) Thread.Sleep(100);
            Assert.Equal(4, RemoteStatus(project.ProjectCreationId));
            // With the only project completed, a second run has nothing to fetch.
            Assert.Equal("No project is ready for translation", Run());
        }

        /// <summary>
        /// Reads the remote project as JSON and keeps only its status. The second output of
        /// GetCallService is discarded.
        /// </summary>
        static int RemoteStatus(string id) => JsonConvert.DeserializeObject<ProjectDetails>(new RWSAPIHelper().GetCallService("/projects/" + id, out _)).Status;

        [Fact]
        public void Existing_branches_of_pages_and_blocks_are_updated()
        {
            TestSite.Configure();
            PageTests.CreateProject("First round", "fr-FR", PageTests.StartNode, PageTests.TeaserNode, PageTests.LinksNode);
            // The first round creates the French branches, so the second round must update
            // existing branches of pages and blocks rather than create new ones.
            Run();
            Assert.NotNull(Branch<StartPage>(TestSite.StartPage, "fr"));
            Assert.NotNull(Branch<LinksBlock>(TestSite.LinksBlock, "fr"));

            var stamp = ChangeMaster();
            PageTests.CreateProject("Second round", "fr-FR", PageTests.StartNode, PageTests.TeaserNode, PageTests.LinksNode);
            Assert.Equal("All projects fetched successfully", Run());
            Assert.Equal("[fr-FR] " + stamp, Branch<StartPage>(TestSite.StartPage, "fr").Heading);
            Assert.Equal("[fr-FR] " + stamp, Branch<TeaserBlock>(TestSite.TeaserBlock, "fr").TeaserHeading);
            Assert.Equal("[fr-FR] " + stamp, Branch<LinksBlock>(TestSite.LinksBlock, "fr").LinksHeading);
        }

        [Fact]
        public void A_target_culture_missing_from_the_language_map_is_skipped_and_the_others_written()
        {
            TestSite.Configure();
            var stamp = ChangeMaster();
            PageTests.CreateProject("Unmapped German", "fr-FR,de-DE", PageTests.StartNode);
            var update = TestSite.Configuration();
            // Remapping the third map entry to de-AT, after the project was created for de-DE,
            // leaves de-DE with no site language.
            update.UnSelectedMapDALDAVELLanguageList[2].SelectedLanguageCode = "de-AT";
            Reconfigure(update);

            Assert.Equal("All projects fetched successfully", Run());
            Assert.Equal("[fr-FR] " + stamp, Branch<StartPage>(TestSite.StartPage, "fr").Heading);
            Assert.NotEqual("[de-DE] " + stamp, Branch<StartPage>(TestSite.StartPage, "de")?.Heading);
            // The project is still completed even though one of its cultures was skipped.
            Assert.Equal(4, TestSite.Repository().GetProjectDetails().Single().ProjectStatus);
        }

        [Fact]
        public void A_project_whose_files_cannot_be_fetched_stays_open_and_is_applied_on_a_later_run()
        {
            TestSite.Configure();
            var stamp = ChangeMaster();
            PageTests.CreateProject("Fetched later", "fr-FR", PageTests.StartNode);
            // With the password changed to "expired", files cannot be fetched: the project stays
            // at status 0 and the job names it in its message.
            Reconfigure(TestSite.Configuration(password: "expired"));

            Assert.Equal("These projects stay open for the next run: Fetched later", Run());
            Assert.Equal(0, TestSite.Repository().GetProjectDetails().Single().ProjectStatus);
            Assert.NotEqual("[fr-FR] " + stamp, Branch<StartPage>(TestSite.StartPage, "fr")?.Heading);

            // Restoring the right credentials lets the next run fetch and apply the same project.
            Reconfigure(TestSite.Configuration());
            Assert.Equal("All projects fetched successfully", Run());
            Assert.Equal("[fr-FR] " + stamp, Branch<StartPage>(TestSite.StartPage, "fr").Heading);
            Assert.Equal(4, TestSite.Repository().GetProjectDetails().Single().ProjectStatus);
        }

        [Fact]
        public void Save_keeps_the_branch_as_a_draft_and_Publish_publishes_it()
        {
            TestSite.Configure("Save");
            // The About page has no shared node in PageTests, so the node is built here, with the
            // start page as its parent.
            var about = new DALDAVEL.Entity.TreeViewNode { id = TestSite.AboutPage, parent = TestSite.StartPage, text = "About us" };
            PageTests.CreateProject("About as draft", "fr-FR", about);
            Run();
            var draft = Branch<StandardPage>(TestSite.AboutPage, "fr");
            Assert.Equal("[fr-FR] About us", draft.Heading);
            // With the Save action, the translation is left as a checked-out draft rather than
            // published.
            Assert.Equal(VersionStatus.CheckedOut, ((ContentData)(IContent)draft).Status);

            // Resetting between the two halves starts the Publish run from a site without the
            // French draft.
            TestSite.Reset();
            TestSite.Configure("Publish");
            PageTests.CreateProject("About published", "fr-FR", about);
            Run();
            Assert.Equal(VersionStatus.Published, ((ContentData)(IContent)Branch<StandardPage>(TestSite.AboutPage, "fr")).Status);
        }

        [Fact]
        public void Stop_is_reported_when_the_run_ends()
        {
            TestSite.Configure();
            PageTests.CreateProject("Stopped run", "fr-FR", PageTests.StartNode);
            var job = new DALDAVELFetchProjects();
            // Stop is called before Execute, and the run must report the stop instead of its usual
            // result.
            job.Stop();
            Assert.Equal("Stop of job was called", job.Execute());
        }
    }
}
