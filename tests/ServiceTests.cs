/*
 * Tests that run RWSAPIHelper over HTTP against the translation service at TestSite.BaseUrl. The
 * helper is built after a configuration is saved and then reaches the service with that account.
 * So a wrong saved password shows up as a refused token. The second test follows the full flow:
 * upload an XML file under a project option, create a project from the returned file id, find it
 * in the project list, then fetch its target file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using DALDAVEL.API.Models;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    /// <summary>RWSAPIHelper against the translation service stand-in.</summary>
    public class ServiceTests
    {
        public ServiceTests() { TestSite.Reset(); }

        [Fact]
        public void Token_is_given_for_the_account_and_refused_with_the_service_error_for_a_wrong_password()
        {
            TestSite.Configure();
            // Status is true on success, and Message holds the issued value, so it must not be
            // empty.
            var token = new RWSAPIHelper().GetAuthorizeToken();
            Assert.True(token.Status);
            Assert.False(string.IsNullOrEmpty(token.Message));

            // Reset removes the first configuration, so the wrong password is the only one stored.
            TestSite.Reset();
            var repository = TestSite.Repository();
            repository.SaveConfigurations(TestSite.Configuration(password: "wrong"), repository.GettblPropertiesDefinations());
            token = new RWSAPIHelper().GetAuthorizeToken();
            Assert.False(token.Status);
            // On refusal, Message carries the service's own error text.
            Assert.Equal("The grant type or credentials are incorrect.", token.Message);
        }

        [Fact]
        public void File_is_uploaded_a_project_created_listed_described_and_its_target_file_marked()
        {
            TestSite.Configure();
            var api = new RWSAPIHelper();
            Assert.Contains(TestSite.StandardOption, api.GetCallService("/projects/options", out _));
            var path = Path.GetFullPath("upload-test.xml");
            // Page 4's heading is written as escaped CDATA, the form in which the service returns
            // it after translation.
            System.IO.File.WriteAllText(path, "<articles><article><id pageId=\"4\" xmlns=\"4\"><fields><Heading>&lt;![CDATA[Welcome]]&gt;</Heading></fields></id></article></articles>");

            // For a file that does not exist, the out error is JSON whose Message names that file.
            api.PostXMLCallService("/files/" + TestSite.StandardOption, new FileUpload { fileName = "missing.xml", file = Path.GetFullPath("missing.xml") }, out var missing);
            Assert.Contains("missing.xml", (string)Newtonsoft.Json.Linq.JObject.Parse(missing)["Message"]);
            var upload = api.PostXMLCallService("/files/" + TestSite.StandardOption, new FileUpload { fileName = "upload-test.xml", file = path }, out var error);
            Assert.Equal("", error);
            // The upload answers with a JSON array holding one entry, and its FileId ties the file
            // to the new project.
            var fileId = JsonConvert.DeserializeObject<List<DALDAVELProjectUploadFileRoot>>(upload).Single().FileId;
            var create = new CreateProject
            {
                Name = "Service test", Description = "One page", DueDate = System.DateTime.Today, SrcLang = "en-US", ProjectOptionsId = TestSite.StandardOption,
                Files = new List<CreateFile> { new CreateFile { fileId = fileId, targets = new[] { "fr-FR" } } }, MetaData = new List<MetaData>(),
            };
            var projectId = JsonConvert.DeserializeObject<DALDAVEL.Entity.DALDAVELProjectDetails>(api.PostCallService("/projects", new JavaScriptSerializer().Serialize(create))).ProjectId;

            // The list is sorted newest first, so the project just created comes first even if the
            // service keeps projects from earlier runs.
            var list = JsonConvert.DeserializeObject<List<ProjectDetails>>(api.GetCallService("/projects/list?$skip=0&$top=10&$orderBy=CreatedDate desc", out error));
            Assert.Equal(projectId, list.First().Id);
            var project = JsonConvert.DeserializeObject<ProjectDetails>(api.GetCallService("/projects/" + projectId, out error));
            var target = project.LanguagePairDetails.Single().Files.Single();
            Assert.Equal("fr-FR", target.TargetLanguage.CultureCode);
            // The target file holds the heading prefixed with the target language, "[fr-FR]
            // Welcome".
            Assert.Contains("[CDATA[[fr-FR] Welcome]]", api.GetCallService("/files/" + projectId + "/" + target.Id, out error));
        }
    }
}
