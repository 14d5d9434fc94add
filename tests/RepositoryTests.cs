/*
 * Tests for DALDAVELRepository that save configurations, property types, language maps and
 * projects, then read them back. Every read after a write goes through a new repository with its
 * own DALDAVEL_DbContext, so the assertions see the stored rows rather than entities already held
 * by the writing context. Each test begins from emptied tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDAVEL.Entity;
using Xunit;

namespace Tests
{
    /// <summary>DALDAVELRepository against the real MariaDB.</summary>
    public class RepositoryTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Reset runs before each one. TestSite
        /// turns off parallel runs, so tests never share the tables at the same time.
        /// </summary>
        public RepositoryTests() { TestSite.Reset(); }

        [Fact]
        public void Configuration_with_property_types_and_language_maps_is_saved_read_back_and_updated()
        {
            TestSite.Configure();
            var repository = TestSite.Repository();
            // Single fails unless Configure left exactly one configuration row.
            var saved = repository.GetConfigurations().Single();
            Assert.Equal(TestSite.BaseUrl, saved.BaseUrl);
            Assert.Equal(new[] { "String", "XhtmlString" }, repository.GetConfigurationDetails().Select(d => d.PageBlockContentTypeName).OrderBy(n => n));
            var maps = repository.GetConfigurationLanguageMap();
            Assert.All(maps, m => Assert.Equal(saved.ID, m.ConfigurationRefId));
            Assert.Equal("fr-FR", maps.Single(m => m.EpiLanguageCode == "fr").DALDAVELLanguageCode);

            // TestSite.Configuration lists String before XhtmlString, so Skip(1) keeps only
            // XhtmlString. Item 1 of the language list is the fr mapping.
            var update = TestSite.Configuration("Save");
            update.ID = saved.ID;
            update.SelectedID = update.SelectedID.Skip(1).ToArray();
            update.UnSelectedMapDALDAVELLanguageList[1].SelectedLanguageCode = "fr-CA";
            var types = repository.GettblPropertiesDefinations();
            // The update runs through a different repository from the one that read the types, as
            // it would in a separate request.
            TestSite.Repository().UpdateConfigurations(update, types);

            repository = TestSite.Repository();
            Assert.Equal("Save", repository.GetConfigurations().Single().SelectedTranslationActionType);
            Assert.Equal("XhtmlString", repository.GetConfigurationDetails().Single().PageBlockContentTypeName);
            // Still 3 rows (en, fr, de), so the update changes the existing maps and adds none.
            Assert.Equal(3, repository.GetConfigurationLanguageMap().Count);
            Assert.Equal("fr-CA", repository.GetConfigurationLanguageMap().Single(m => m.EpiLanguageCode == "fr").DALDAVELLanguageCode);

            var none = TestSite.Configuration(password: "changed");
            none.ID = saved.ID;
            // With no selected types the update throws. The next line checks that the changed
            // password was not stored either.
            none.SelectedID = null;
            Assert.ThrowsAny<Exception>(() => TestSite.Repository().UpdateConfigurations(none, types));
            Assert.Equal(TestSite.Password, TestSite.Repository().GetConfigurations().Single().Password);
        }

        [Fact]
        public void Property_definitions_list_the_CMS_property_types()
        {
            var types = TestSite.Repository().GettblPropertiesDefinations();
            Assert.Subset(new HashSet<string>(types.Select(t => t.Name)), new HashSet<string> { "String", "XhtmlString", "ContentArea" });
            // Every pkID is unique, which lets TestSite.Configuration look up each type by name.
            Assert.Equal(types.Count, types.Select(t => t.pkID).Distinct().Count());
        }

        [Fact]
        public void Project_is_saved_with_a_detail_row_per_page_linked_to_it_and_its_status_updated()
        {
            // A 60-character name makes the save throw, and the next line checks that no project
            // row is left behind.
            var tooLong = Project(new string('x', 60));
            Assert.ThrowsAny<Exception>(() => TestSite.Repository().SaveProjectDetails(new DALDAVELProjectDetails { ProjectId = "p-0" }, tooLong));
            Assert.Empty(TestSite.Repository().GetProjectDetails());

            var project = Project("Spring");
            TestSite.Repository().SaveProjectDetails(new DALDAVELProjectDetails { ProjectId = "p-1" }, project);

            var repository = TestSite.Repository();
            var saved = repository.GetProjectDetails().Single();
            // ProjectCreationId comes from the details' ProjectId and the targets from
            // SelectedLanguagesID. A new project starts with status 0.
            Assert.Equal(("p-1", "fr-FR,de-DE", 0), (saved.ProjectCreationId, saved.TargetLanguageCode, saved.ProjectStatus));
            // There is one detail row for each TreeViewNode, ids 4 and 3. The list is sorted
            // because the row order is not checked.
            Assert.Equal(new[] { 3, 4 }, repository.GetProjectDetailsList(saved.ID).Select(d => d.TargetPages).OrderBy(id => id));

            // Arguments are the new status first, then the project creation id.
            repository.UpdateProjectStatus(4, "p-1");
            Assert.Equal(4, TestSite.Repository().GetProjectDetails().Single().ProjectStatus);
        }

        /// <summary>
        /// A project for pages 4 and 3 into fr-FR and de-DE, due a week from today.
        /// </summary>
        static DALDAVELProject Project(string name) => new DALDAVELProject
        {
            ProjectName = name, ProjectDescription = "Pages", SelectedProjectOptionId = TestSite.StandardOption,
            SelectedSourceLanguageId = "en-US", SelectedLanguagesID = "fr-FR,de-DE", DueDate = DateTime.Today.AddDays(7),
            TargetPages = "[]", TargetPagesList = new List<TreeViewNode> { new TreeViewNode { id = 4 }, new TreeViewNode { id = 3 } },
        };
    }
}
