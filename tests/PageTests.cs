/*
 * Drives the admin menu and the Configuration, Create Project and Project List controllers as
 * requests would, with controllers placed in a request by TestSite.InRequest and forms bound
 * through TestSite.Bind. ConfigurationForm builds the flat name and value pairs of the
 * configuration form, with String and XhtmlString selected and a three-entry language map.
 * CreateProject opens the Create Project page first and then posts its form; JobTests reuses it to
 * set up projects. The static tree nodes are the start page and its two blocks as the page's tree
 * posts them. Several tests also read the remote service through RWSAPIHelper to check what was
 * uploaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using DALDAVEL;
using DALDAVEL.Controllers;
using DALDAVEL.Core;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>The admin menu and pages, through the controllers as the site creates and binds them.</summary>
    public class PageTests
    {
        public PageTests() { TestSite.Reset(); }

        /// <summary>
        /// Each call builds a fresh controller, so ModelState and ViewData never carry over from
        /// one simulated request to the next.
        /// </summary>
        static DALDAVELConfigurationController Configuration() => TestSite.InRequest(new DALDAVELConfigurationController(TestSite.Repository(), new RWSAPIHelper()));
        static DALDAVELNewProjectsController NewProjects() => TestSite.InRequest(new DALDAVELNewProjectsController(TestSite.Repository(), new RWSAPIHelper()));

        static string[] ConfigurationForm(string password = TestSite.Password, string userName = TestSite.UserName)
        {
            // The pkIDs are looked up by type name, because their values come from the
            // repository's property definition table.
            var types = TestSite.Repository().GettblPropertiesDefinations();
            // Names and values alternate. SelectedID appears twice so it binds as a list, and the
            // indexed names bind to entries of the language map list.
            return new[] { "BaseUrl", TestSite.BaseUrl, "ClientID", TestSite.ClientId, "ClientSecret", TestSite.ClientSecret, "UserName", userName, "Password", password,
                "SelectedID", types.First(t => t.Name == "String").pkID.ToString(), "SelectedID", types.First(t => t.Name == "XhtmlString").pkID.ToString(),
                "SelectedTranslationActionType", "Publish",
                "UnSelectedMapDALDAVELLanguageList[0].EpiEnabledLanguageCode", "en", "UnSelectedMapDALDAVELLanguageList[0].SelectedLanguageCode", "en-US",
                "UnSelectedMapDALDAVELLanguageList[1].EpiEnabledLanguageCode", "fr", "UnSelectedMapDALDAVELLanguageList[1].SelectedLanguageCode", "fr-FR",
                "UnSelectedMapDALDAVELLanguageList[2].EpiEnabledLanguageCode", "de", "UnSelectedMapDALDAVELLanguageList[2].SelectedLanguageCode", "de-DE" };
        }

        static ActionResult PostConfiguration(params string[] form)
        {
            var controller = Configuration();
            // Binding through the controller puts validation errors into its ModelState, as a real
            // post would.
            return controller.Index(TestSite.Bind<DALDAVELConfigurations>(controller, TestSite.Form(form)));
        }

        /// <summary>Opens the Create Project page and posts its form for the given tree nodes; returns the result and the controller.</summary>
        public static (ActionResult result, DALDAVELNewProjectsController controller) CreateProject(string name, string targets, params TreeViewNode[] nodes)
        {
            // Calling Index with nulls is the plain page visit that comes before the post.
            // PostProject alone is used where a post must arrive without that visit.
            NewProjects().Index(null, null);
            return PostProject(name, targets, nodes);
        }

        static (ActionResult result, DALDAVELNewProjectsController controller) PostProject(string name, string targets, params TreeViewNode[] nodes)
        {
            var controller = NewProjects();
            // Targets are a comma-separated culture list, the due date is a week ahead in
            // yyyy-MM-dd form, and TargetPages is the JSON of the chosen nodes.
            var form = TestSite.Form("ProjectName", name, "ProjectDescription", "Pages to translate", "SelectedProjectOptionId", TestSite.StandardOption,
                "SelectedSourceLanguageId", "en-US", "SelectedLanguagesID", targets, "DueDate", DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"),
                "TargetPages", JsonConvert.SerializeObject(nodes));
            return (controller.Index(TestSite.Bind<DALDAVELProject>(controller, form)), controller);
        }

        /// <summary>
        /// Parent 1 is the root. The "(B)" suffix on block texts matches how the page's tree marks
        /// blocks.
        /// </summary>
        public static readonly TreeViewNode StartNode = new TreeViewNode { id = TestSite.StartPage, parent = 1, text = "Start" };
        public static readonly TreeViewNode TeaserNode = new TreeViewNode { id = TestSite.TeaserBlock, parent = TestSite.StartPage, text = "Welcome teaser(B)" };
        public static readonly TreeViewNode LinksNode = new TreeViewNode { id = TestSite.LinksBlock, parent = TestSite.StartPage, text = "Useful links(B)" };

        [Fact]
        public void Menu_top_item_opens_Configuration_until_a_configuration_is_saved_then_Create_Project()
        {
            var items = new DALDAVELMenuProvider(TestSite.Repository()).GetMenuItems().ToList();
            // Before any configuration is saved, the top item opens the Configuration page. The
            // items after it are the three admin pages.
            Assert.EndsWith("/DALDAVELConfiguration", items[0].Url);
            Assert.Equal(new[] { "Configuration", "Create Project", "Project List" }, items.Skip(1).Select(i => i.Text));
            Assert.All(items, i => Assert.True(i.IsAvailable(null)));

            TestSite.Configure();
            Assert.EndsWith("/DALDAVELNewProjects", new DALDAVELMenuProvider(TestSite.Repository()).GetMenuItems().First().Url);

            // The items were built before the user changed, and an editor with only WebEditors
            // must find every one of them unavailable.
            System.Web.HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity("editor"), new[] { "WebEditors" });
            Assert.All(items, i => Assert.False(i.IsAvailable(null)));
        }

        [Fact]
        public void Configuration_page_shows_saved_credentials_property_types_and_language_map()
        {
            // With nothing saved, the action type defaults to Publish and String is listed among
            // the unselected types.
            var empty = (DALDAVELConfigurations)((ViewResult)Configuration().Index(new DALDAVELStatusMessage())).Model;
            Assert.Equal("Publish", empty.SelectedTranslationActionType);
            Assert.Contains(empty.UnSelectedList, p => p.Name == "String");

            TestSite.Configure("Save");
            var view = (ViewResult)Configuration().Index(new DALDAVELStatusMessage { Status = true, Message = "Saved" });
            var model = (DALDAVELConfigurations)view.Model;
            // The status message passed in comes back as ViewData "Success".
            Assert.Equal("Saved", view.ViewData["Success"]);
            Assert.Equal((TestSite.BaseUrl, TestSite.UserName, "Save"), (model.BaseUrl, model.UserName, model.SelectedTranslationActionType));
            Assert.Equal(new[] { "String", "XhtmlString" }, model.SelectedList.Select(p => p.Name));
            // The selected types are removed from the unselected list, while other types such as
            // ContentArea stay in it.
            Assert.DoesNotContain(model.UnSelectedList, p => p.Name == "String" || p.Name == "XhtmlString");
            Assert.Contains(model.UnSelectedList, p => p.Name == "ContentArea");
            Assert.Equal(new[] { "en", "fr", "de" }, model.UnSelectedMapDALDAVELLanguageList.Select(l => l.EpiEnabledLanguageCode));
            var french = model.UnSelectedMapDALDAVELLanguageList[1];
            Assert.Equal("fr-FR", french.SelectedLanguageCode);
            Assert.Contains(french.Variants, v => v.VariantCode == "fr-FR");
        }

        [Fact]
        public void Saving_the_configuration_validates_inserts_then_updates_and_checks_the_credentials()
        {
            // An empty user name fails validation, the view is returned, and nothing is saved.
            var invalid = (ViewResult)PostConfiguration(ConfigurationForm(userName: ""));
            Assert.Contains("User Name Required", invalid.ViewData.ModelState["UserName"].Errors.Select(e => e.ErrorMessage));
            Assert.Empty(TestSite.Repository().GetConfigurations());

            var saved = (RedirectToRouteResult)PostConfiguration(ConfigurationForm());
            Assert.Equal(("Configuration Details Saved Successfully!", true), (saved.RouteValues["Message"], saved.RouteValues["Status"]));
            // The three language map rows of the form are stored.
            Assert.Equal(3, TestSite.Repository().GetConfigurationLanguageMap().Count);

            // A wrong password is still saved, but the redirect reports the service's refusal with
            // Status false.
            var wrong = (RedirectToRouteResult)PostConfiguration(ConfigurationForm(password: "wrong"));
            Assert.Equal(("The grant type or credentials are incorrect.", false), (wrong.RouteValues["Message"], wrong.RouteValues["Status"]));
            Assert.Equal("wrong", TestSite.Repository().GetConfigurations().Single().Password);

            // A later valid post updates the existing row, as the message shows.
            var updated = (RedirectToRouteResult)PostConfiguration(ConfigurationForm());
            Assert.Equal("Configuration Details Updated Successfully!", updated.RouteValues["Message"]);
        }

        [Fact]
        public void Create_Project_page_offers_the_options_languages_and_the_page_and_block_tree()
        {
            TestSite.Configure();
            var view = (ViewResult)NewProjects().Index(null, null);
            var model = (DALDAVELProject)view.Model;
            Assert.Contains(model.ProjectOption, o => o.Value == TestSite.StandardOption && o.Text == "Standard");
            Assert.NotEmpty(model.SourceLanguage);
            // The tree reaches the view as a JSON string in ViewBag.JsonItem. The start page hangs
            // under root 1, and id 2 must not appear.
            var tree = JsonConvert.DeserializeObject<List<TreeViewNode>>((string)view.ViewBag.JsonItem);
            Assert.Contains(tree, n => n.id == TestSite.StartPage && n.parent == 1);
            Assert.Contains(tree, n => n.id == TestSite.TeaserBlock && n.parent == TestSite.StartPage && n.text.EndsWith("(B)"));
            Assert.Contains(tree, n => n.id == TestSite.AboutPage && n.parent == TestSite.StartPage);
            Assert.DoesNotContain(tree, n => n.id == 2);
        }

        [Fact]
        public void Create_Project_page_shows_the_service_error_when_the_credentials_are_wrong()
        {
            var repository = TestSite.Repository();
            // Saving through the repository skips the controller's credential check, so the
            // refusal only shows when the page loads.
            repository.SaveConfigurations(TestSite.Configuration(password: "wrong"), repository.GettblPropertiesDefinations());
            var view = (ViewResult)NewProjects().Index(null, null);
            Assert.Equal("Configuration details are invalid !! Authorization has been denied for this request.", view.ViewData["Error"]);
        }

        [Fact]
        public void Languages_of_an_option_are_kept_to_those_in_the_language_map()
        {
            TestSite.Configure();
            var project = (DALDAVELProject)((JsonResult)NewProjects().GetSourceTargetLanguage(TestSite.StandardOption)).Data;
            // Both sides are sorted, so only the set of cultures is compared. Targets are limited
            // to the mapped fr-FR and de-DE, and the source is en-US.
            Assert.Equal(new[] { "fr-FR", "de-DE" }.OrderBy(c => c), project.UnSelectedLanguages.Select(l => l.LanguageID).OrderBy(c => c));
            Assert.Equal(new[] { "en-US" }, project.SourceLanguage.Select(l => l.Value));
        }

        [Fact]
        public void Creating_a_project_validates_exports_uploads_and_saves_it_with_the_parents_of_chosen_blocks()
        {
            TestSite.Configure();
            // The "!" in the name triggers the special-character error, and the form is shown
            // again.
            var (invalid, controller) = CreateProject("Spring sale!", "fr-FR", StartNode);
            Assert.IsType<ViewResult>(invalid);
            Assert.Contains("Special Characters are not allowed.", controller.ModelState["ProjectName"].Errors.Select(e => e.ErrorMessage));

            // A project of only the root node is refused with a generic error, and nothing is
            // saved.
            var (refused, _) = CreateProject("Root only", "fr-FR", new TreeViewNode { id = 1, text = "Root" });
            Assert.Equal("Something went wrong!!", ((RedirectToRouteResult)refused).RouteValues["errorMessage"]);
            Assert.Empty(TestSite.Repository().GetProjectDetails());

            var (created, _) = CreateProject("Spring teaser", "fr-FR,de-DE", TeaserNode);
            Assert.Equal("Project Created Successfully!", ((RedirectToRouteResult)created).RouteValues["message"]);
            var project = TestSite.Repository().GetProjectDetails().Single();
            Assert.Equal(("en-US", "fr-FR,de-DE", 0), (project.SourceLanguageCode, project.TargetLanguageCode, project.ProjectStatus));
            // Choosing only the teaser block also saves its parent start page, so the details list
            // the block first, then the page.
            Assert.Equal(new[] { TestSite.TeaserBlock, TestSite.StartPage }, TestSite.Repository().GetProjectDetailsList(project.ID).Select(d => d.TargetPages));

            var api = new RWSAPIHelper();
            var remote = JsonConvert.DeserializeObject<ProjectDetails>(api.GetCallService("/projects/" + project.ProjectCreationId, out _));
            Assert.Equal("Spring teaser", remote.Name);
            Assert.Equal(2, remote.LanguagePairDetails.Count);
            // Two target languages with two files each, one for the block and one for its parent
            // page.
            Assert.All(remote.LanguagePairDetails, l => Assert.Equal(2, l.Files.Count));
            var teaserFile = api.GetCallService("/files/" + project.ProjectCreationId + "/" + remote.LanguagePairDetails[0].Files[0].Id, out _);
            // The first file of the first language pair is expected to hold TeaserText as CDATA
            // with the "[fr-FR] " prefix.
            Assert.Contains("<TeaserText><![CDATA[[fr-FR] Our services in short.]]></TeaserText>", teaserFile);

            var (withLinks, _) = CreateProject("Links", "fr-FR", LinksNode);
            Assert.Equal("Project Created Successfully!", Assert.IsType<RedirectToRouteResult>(withLinks).RouteValues["message"]);
        }

        [Fact]
        public void A_project_form_posted_first_after_a_restart_is_uploaded_and_created()
        {
            TestSite.Configure();
            // Reflection clears RWSAPIHelper's private static baseURL, as after an application
            // restart, so the post without a prior page visit must still reach the service.
            typeof(RWSAPIHelper).GetField("baseURL", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
            var (created, _) = PostProject("After restart", "fr-FR", StartNode);
            Assert.Equal("Project Created Successfully!", Assert.IsType<RedirectToRouteResult>(created).RouteValues["message"]);
        }

        [Fact]
        public void Project_list_is_newest_first_and_narrowed_by_search_and_status()
        {
            TestSite.Configure();
            // Tick stamps make the names unique, so searches match only this test's projects.
            var stamp = DateTime.Now.Ticks.ToString();
            CreateProject("List one " + stamp, "fr-FR", StartNode);
            CreateProject("List two " + stamp, "de-DE", StartNode);
            var controller = TestSite.InRequest(new DALDAVELProjectsController());

            var all = (ProjectDetailList)((ViewResult)controller.Index(null, null)).Model;
            // Newest first: "List two", created last, leads, and its language is de-DE.
            Assert.Equal(new[] { "List two " + stamp, "List one " + stamp }, all.DetailList.Take(2).Select(p => p.ProjectName));
            Assert.Equal("de-DE", all.DetailList[0].Language);

            // The upper-case "ONE" still finds "List one", so the search ignores case. Status "-1"
            // means any status.
            var found = (ProjectDetailList)((ViewResult)controller.Index("ONE " + stamp, "-1")).Model;
            Assert.Equal(new[] { "List one " + stamp }, found.DetailList.Select(p => p.ProjectName));

            // Under status 3 the new project is found. Under status 4 none is found, since no job
            // has completed it.
            var forDownload = (ProjectDetailList)((ViewResult)controller.Index("two " + stamp, "3")).Model;
            Assert.Single(forDownload.DetailList);
            var completed = (ProjectDetailList)((ViewResult)controller.Index("two " + stamp, "4")).Model;
            Assert.Empty(completed.DetailList);

            var page = (ViewResult)controller.Index(null, null, 1);
            // On page index 1, HasMoreItems is expected to be true exactly when the first page
            // came back full with ten entries.
            Assert.Equal(all.DetailList.Count == 10, (bool)page.ViewBag.HasMoreItems);
        }
    }
}
