/*
 * Scheduled job that pulls translated XML files for open translation projects from a remote API
 * and writes their field values into target-language branches of EPiServer pages and blocks.
 * Execute drives each project: FetchProjects reads the project JSON, DownloadFile saves each
 * target file into the download folder, ReadXMLfiledata parses it, PrepareTranslationDictionary
 * and FormatText collect the field values, and TranslateAndSavePage writes them. FetchProjects
 * also loads baseURL and translationActionType from the stored configuration, so it must run
 * before DownloadFile and TranslateAndSavePage read them. FetchProjects and DownloadFile both set
 * the shared accessToken field, which AddHeader then reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Xml;
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.PlugIn;
using EPiServer.Scheduler;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Extensions;
using DALDAVEL.Constants;
using DALDAVEL.Core;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using DALDAVEL.DALDAVELContext;

namespace DALDAVEL.DALDAVELScheduledJob
{
    /// <summary>
    /// Registers the class with the EPiServer scheduler under the display name held in
    /// MessageConstants.
    /// </summary>
    [ScheduledPlugIn(DisplayName = MessageConstants.DALDAVELTranslationJobName)]
    public class DALDAVELFetchProjects : ScheduledJobBase
    {
        /// <summary>
        /// Set by Stop on another thread and read before each project, so a stop ends the run
        /// between projects.
        /// </summary>
        private bool _stopSignaled;
        /// <summary>
        /// Resolved once in the constructor; TranslateAndSavePage reads, creates and saves content
        /// through it.
        /// </summary>
        private readonly IContentRepository _contentRepository;
        /// <summary>
        /// Filled by FetchProjects from the stored configuration; DownloadFile builds its request
        /// address from it, so it stays empty until a project has been fetched by this instance.
        /// </summary>
        private string baseURL = string.Empty;
        /// <summary>
        /// Shared bearer token: FetchProjects and DownloadFile each overwrite it, and AddHeader
        /// reads whatever was set last.
        /// </summary>
        private string accessToken = string.Empty;
        /// <summary>
        /// Also filled by FetchProjects; TranslateAndSavePage publishes only when it equals exactly
        /// "Publish", and otherwise saves with the default action.
        /// </summary>
        private string translationActionType = string.Empty;
        private readonly ILogger _logger = LogManager.GetLogger();
        /// <summary>
        /// One repository and context for the whole job instance, used for the project list, the
        /// page lists, status updates and language mappings.
        /// </summary>
        private readonly DALDAVELRepository db = new DALDAVELRepository(new DALDAVEL_DbContext());
        private readonly RWSAPIHelper _daldavelApiHelper = new RWSAPIHelper();
        /// <summary>
        /// Folder where downloaded files are stored, each named by its file id plus ".xml"; MapPath
        /// resolves the virtual path against the web application root.
        /// </summary>
        private readonly string folderPath = HostingEnvironment.MapPath("~/DALDAVEL/Download/");
        public DALDAVELFetchProjects()
        {
            // IsStoppable = true will allow the job to be stopped.           

            IsStoppable = true;
            // Taken from the service locator because the constructor has no parameters to receive
            // it through.
            _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

        }


        /// <summary>
        /// Only raises the flag; the loop in Execute finishes the current project, then stops and
        /// returns the stop message.
        /// </summary>
        public override void Stop()
        {
            _stopSignaled = true;
        }

        /// <summary>
        /// Runs one pass over projects with status 0. A project with a creation id is marked with
        /// status 4 and completed remotely once its token, fetch and every download succeeded;
        /// otherwise it stays open for the next run. Any exception ends the run and its message
        /// becomes the job result.
        /// </summary>
        public override string Execute()
        {
            string result;
            // Names of the projects left open on this run.
            var openProjects = new List<string>();
            try
            {
                // The table is read once; the filter is deferred, so Count and the foreach each run
                // it over that list.
                var projects = db.GetProjectDetails().Where(x => x.ProjectStatus == (int)DALDAVELEnumConfig.ProjectStatusEnum.Preparing);
                // With no matching project, the run ends here with the no-project message and
                // nothing is fetched.
                if (projects.Count() == 0)
                {
                    result = MessageConstants.NoProjectForTranslationMessage;
                    return result;
                }
                foreach (var project in projects)
                {
                    if (_stopSignaled) break;
                    // Projects without a creation id are skipped entirely: they are neither
                    // completed nor listed as open.
                    if (!string.IsNullOrEmpty(project.ProjectCreationId))
                    {
                        // The project's stored pages, matched further down against the page id
                        // that each downloaded file carries.
                        var projectPages = db.GetProjectDetailsList(project.ID);
                        // A fresh token for each project; its Status gates completion and
                        // downloads, and its Message is passed on as the bearer token.
                        var accessTokenRequest = _daldavelApiHelper.GetAuthorizeToken();
                        // Execute is synchronous, so it waits for the fetch by blocking on it.
                        var projectResult = FetchProjects("/projects/" + project.ProjectCreationId, accessTokenRequest.Message).GetAwaiter().GetResult();
                        // A response that yields no language pairs leaves the project open through
                        // the checks below.
                        Models.ProjectDetails projectDetails = JsonConvert.DeserializeObject<Models.ProjectDetails>(projectResult);
                        // Starts true only when the token, the language pairs and the page list
                        // are all present; any failed download below sets it back to false.
                        bool completed = accessTokenRequest.Status && projectDetails?.LanguagePairDetails != null && projectPages != null;
                        if (projectDetails?.LanguagePairDetails != null && projectPages != null)
                        {
                            //Download files
                            foreach (var targetlanguage in projectDetails.LanguagePairDetails)
                            {
                                // A failed token request skips downloading, and the project stays
                                // open.
                                if (accessTokenRequest.Status)
                                {
                                    foreach (var file in targetlanguage.Files)
                                    {
                                        // A failed download leaves the project open, and no earlier
                                        // file with the same id is read instead.
                                        if (string.IsNullOrEmpty(DownloadFile(projectDetails.Id.ToString(), file.Id, accessTokenRequest.Message))) { completed = false; continue; }
                                        // A fresh dictionary for each file, so field values never
                                        // carry over from one file to the next.
                                        Dictionary<string, string> translatedArticleNodeValues = new Dictionary<string, string>();
                                        string pageId = string.Empty;
                                        XmlElement xmlgroup = null;
                                        // Null when the saved file cannot be read or parsed; the
                                        // checks below then skip the file without marking the
                                        // project open.
                                        XmlDocument xmldoc = ReadXMLfiledata(file.Id);

                                        if (xmldoc != null)
                                        {

                                            XmlElement root = xmldoc.DocumentElement;
                                            if (root != null)
                                            {
                                                foreach (XmlElement xmlElement in root.ChildNodes)
                                                {

                                                    // Walks every grandchild element of the root, so
                                                    // xmlgroup and pageId end up as the last one and its
                                                    // namespace URI; for root > a > (g1, g2) the page id
                                                    // comes from g2.
                                                    foreach (XmlElement childnode in xmlElement)
                                                    {
                                                        xmlgroup = childnode;

                                                        // The namespace URI of that element is taken as the
                                                        // id of the page the file belongs to.
                                                        pageId = xmlgroup.NamespaceURI;
                                                    }
                                                }
                                            }
                                        }

                                        // A file without a target language or readable XML is
                                        // skipped, and the project is not marked open for it.
                                        if (file.TargetLanguage != null && xmldoc != null)
                                        {
                                            // Matches the file to a stored page by comparing
                                            // TargetPages as a string with the namespace id; the
                                            // first match wins.
                                            Entity.DALDAVELProjectDetails mappedPage = projectPages.Where(x => x.TargetPages.ToString() == pageId).FirstOrDefault();
                                            if (mappedPage != null)
                                            {
                                                // Only the "fields" children of the element that
                                                // supplied the page id are read.
                                                foreach (XmlElement XmlNode in xmlgroup)
                                                {
                                                    // Names are trimmed and lowercased first, so
                                                    // "Fields" or "FIELDS" match as well.
                                                    if (string.Compare(XmlNode.Name.Trim().ToLower(), "fields") == 0)
                                                    {
                                                        foreach (XmlElement caNode in XmlNode)
                                                        {
                                                            // Children of a maincontentarea element are unpacked
                                                            // one level deeper, each child becoming its own
                                                            // entry; any other field element is taken whole
                                                            // through its InnerText.
                                                            if (string.Compare(caNode.Name.Trim().ToLower(), "maincontentarea") == 0)
                                                            {
                                                                foreach (XmlElement da in caNode)
                                                                {
                                                                    // Each child's element name is used as the property
                                                                    // key.
                                                                    PrepareTranslationDictionary(translatedArticleNodeValues, da);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                PrepareTranslationDictionary(translatedArticleNodeValues, caNode);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // A culture code with no mapping makes
                                            // GetMappedLanguage return null, and the file is skipped.
                                            var targetLanguageCode = GetMappedLanguage(file.TargetLanguage.CultureCode)?.FirstOrDefault();
                                            // The lifted comparison is false for a null code, so
                                            // an unmapped or blank language skips the save.
                                            if (mappedPage != null && targetLanguageCode?.Trim().Length > 0)
                                            {
                                                // Runs only for a page that matched, whose id is then
                                                // an int.
                                                TranslateAndSavePage(Convert.ToInt32(pageId), projectDetails.SourceLangauge.CultureCode, targetLanguageCode, translatedArticleNodeValues);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // An incomplete project is recorded by name and skipped, so neither its
                        // local status nor its remote status changes.
                        if (!completed) { openProjects.Add(project.ProjectName); continue; }
                        //Update the status of the successfully published projects
                        db.UpdateProjectStatus((int)DALDAVELEnumConfig.ProjectStatusEnum.Completed, project.ProjectCreationId);
                        _daldavelApiHelper.UpdateStatusMarkAsCompleteCallService("/projects", project.ProjectCreationId);
                    }
                }
                // The loop breaks on a stop request before its next project.
                if (_stopSignaled)
                {
                    result = "Stop of job was called";
                    return result;
                }
                // Example: with projects A and B left open, the result reads "These projects stay
                // open for the next run: A, B".
                result = openProjects.Count == 0 ? MessageConstants.AllProjectFetchedMessage : "These projects stay open for the next run: " + string.Join(", ", openProjects);

            }
            catch (Exception ex)
            {
                // Projects completed before the exception keep their new status; the projects
                // after it are not processed in this run.
                result = MessageConstants.ErrorProjectFetchMessage + " " + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Empty values and keys listed as not to translate are dropped. A later element with the
        /// same name replaces the earlier value.
        /// </summary>
        private static void PrepareTranslationDictionary(Dictionary<string, string> translatedArticleNodeValues, XmlElement xmlNode)
        {
            // FormatText returns empty for an excluded key, which the check below turns into no
            // entry at all.
            string nodeValue = FormatText(xmlNode);
            if (!string.IsNullOrEmpty(nodeValue))
                translatedArticleNodeValues[xmlNode.Name] = nodeValue;
        }
        /// <summary>
        /// Returns the element's InnerText, so nested markup is flattened to its text, with each
        /// pair of DataConstant.escapeSpecialCharactersDictionary applied in turn; a replacement
        /// can act on text produced by an earlier one.
        /// </summary>
        private static string FormatText(XmlElement node)
        {
            string result = node.InnerText;
            if (DataConstant.keysNotToTranslate.Contains(node.Name))
            {
                return string.Empty;
            }
            foreach (var kv in DataConstant.escapeSpecialCharactersDictionary)
            {
                if (result.Contains(kv.Key))
                {
                    result = result.Replace(kv.Key, kv.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the CMS language code mapped to a remote culture code. Only the first mapping
        /// whose code equals the input exactly and case-sensitively is used; a comma list such as
        /// "en,en-GB" becomes ["en", "en-GB"], and callers take the first element. A null or empty
        /// input, or any exception, including the one from a missing mapping, returns null.
        /// </summary>
        private string[] GetMappedLanguage(string cultureCode)
        {
            try
            {
                if (!string.IsNullOrEmpty(cultureCode))
                {
                    string episerverLanguageCode = db.GetDALDAVELLanguageMappings().Where(x => x.DALDAVELLanguageCode.Equals(cultureCode)).FirstOrDefault().EpiLanguageCode;

                    //check if same cultureCode is mapped with multiple EPI languages

                    if (episerverLanguageCode.Contains(','))
                    {
                        // Split does not trim, so spaces around the commas stay in the entries.
                        return episerverLanguageCode.Split(',');
                    }
                    else
                    {
                        return new string[] { episerverLanguageCode };
                    }

                }

                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reads the downloaded file for the given id as UTF-8 text and parses it; any failure,
        /// including a path outside the download folder, returns null instead of throwing.
        /// </summary>
        private XmlDocument ReadXMLfiledata(string filename)
        {
            try
            {
                string filePath = GetDownloadFilePath(filename);
                XmlDocument doc = new XmlDocument();
                string text = string.Empty;
                using (StreamReader streamReader = new StreamReader(filePath, Encoding.UTF8))
                {
                    text = streamReader.ReadToEnd();
                }
                doc.LoadXml(text);
                return doc;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// This method saves the translated values in the target language branch of the episerver content
        /// </summary>
        /// <param name="targetPageId"></param>
        /// <param name="srcCulture"></param>
        /// <param name="tgtCulture"></param>
        /// <param name="translatedArticleNodeValues"></param>
        private void TranslateAndSavePage(int targetPageId, string srcCulture, string tgtCulture, Dictionary<string, string> translatedArticleNodeValues)
        {
            // Throws for a culture name .NET does not recognise; nothing here catches it, so it
            // ends the run in Execute.
            CultureInfo targetCulture = new CultureInfo(tgtCulture);
            var actionType = translationActionType == "Publish" ? EPiServer.DataAccess.SaveAction.Publish : EPiServer.DataAccess.SaveAction.Default;
            // The source culture comes from the same mapping table; without a mapping it falls
            // back to "en".
            var sourceLanguageCode = GetMappedLanguage(srcCulture)?.FirstOrDefault();
            CultureInfo sourceCultureInfo;
            if (!string.IsNullOrEmpty(sourceLanguageCode))
            {
                sourceCultureInfo = new CultureInfo(sourceLanguageCode);
            }
            else
            {
                sourceCultureInfo = new CultureInfo("en");
            }
            var contentLink = new ContentReference(targetPageId);
            // Loaded here only to decide whether the content is a page or a block.
            var contentInstance = _contentRepository.Get<IContent>(contentLink);
            //Check for types not targeted for translation
            if (IsNonTranslatableType(contentInstance))
            {
                // Anything other than a page or a block is left untouched.
                return;
            }

            //Get all the langauge branches for the current page

            var languageBranches = _contentRepository.GetLanguageBranches<IContent>(contentLink).ToList();
            // The source-language version supplies the default property values and the name for a
            // new target branch.
            var sourceContent = _contentRepository.Get<IContent>(contentLink, sourceCultureInfo);

            // Branches are matched on the culture name ignoring case, so "fr-FR" and "fr-fr" are
            // the same branch.
            var localLanguageBranch = languageBranches.FirstOrDefault(c => c.LanguageBranch().Equals(targetCulture.Name, StringComparison.OrdinalIgnoreCase));
            if (localLanguageBranch == null)
            {
                //Create new content
                if (contentInstance is BlockData)
                {
                    // A newly created branch exists only in memory until the Save below; with no
                    // translated values it is never saved.
                    localLanguageBranch = _contentRepository.CreateLanguageBranch<IContent>(contentLink, targetCulture);
                }
                else if (contentInstance is PageData)
                {
                    // Pages need a writable clone before their properties can be set.
                    localLanguageBranch = _contentRepository.CreateLanguageBranch<PageData>(contentLink, targetCulture).CreateWritableClone();
                }
                if (sourceContent != null)
                {
                    localLanguageBranch.InitializeDefaultPropertyData(sourceContent);
                    // The name is copied only when the content link is not read-only.
                    if (!localLanguageBranch.ContentLink.IsReadOnly)
                        localLanguageBranch.Name = sourceContent.Name;
                }
                if (translatedArticleNodeValues?.Count > 0)
                {
                    try
                    {
                        //Save content for the Episerver language branch
                        foreach (var property in translatedArticleNodeValues)
                        {
                            // Whitespace-only values are skipped, so the property keeps the source
                            // default in the new branch.
                            if (!string.IsNullOrWhiteSpace(property.Value) && localLanguageBranch != null)
                            {
                                var firstOrDefault = localLanguageBranch.Property.FirstOrDefault(x => x.Name == property.Key);
                                var name = firstOrDefault != null ? firstOrDefault.GetOriginalType().Name : null;
                                // Only properties that exist on the content and whose type name
                                // does not contain "PropertyBlock" are written; block properties
                                // and unknown keys are ignored.
                                if (firstOrDefault != null && !name.Contains("PropertyBlock"))
                                {
                                    string type = localLanguageBranch.Property[property.Key]?.GetOriginalType().Name;
                                    switch (type)
                                    {
                                        // XHTML properties get an XhtmlString built from the text.
                                        case "PropertyXhtmlString":
                                        case "MainBody":
                                            localLanguageBranch.Property[property.Key].Value = new XhtmlString(property.Value);
                                            break;
                                        case "PropertyStringList":
                                            // String lists arrive joined by "--": "a--b" becomes
                                            // ["a", "b"], and "a----b" keeps an empty middle entry
                                            // because empty parts are not removed.
                                            string[] res = property.Value.Split(new[] { "--" }, StringSplitOptions.None);
                                            List<string> stringlist = new List<string>(res);
                                            localLanguageBranch.Property[property.Key].Value = stringlist;
                                            break;

                                        // Any other property type receives the raw string.
                                        default:
                                            localLanguageBranch.Property[property.Key].Value = property.Value;
                                            break;
                                    }
                                }
                            }
                        }

                        // Saved with AccessLevel.NoAccess, so the save does not require access
                        // rights of the account running the job.
                        _contentRepository.Save(localLanguageBranch, actionType, EPiServer.Security.AccessLevel.NoAccess);
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure, then rethrows so that Execute ends the run with its
                        // message.
                        _logger.Error(MessageConstants.TranslatorNameInLog, ex.Message, ex.StackTrace);
                        throw;
                    }
                }

            }
            else
            {
                if (sourceContent != null)
                {
                    localLanguageBranch.InitializeDefaultPropertyData(sourceContent);
                    if (!localLanguageBranch.ContentLink.IsReadOnly)
                        localLanguageBranch.Name = sourceContent.Name;
                }
                // For an existing branch, the stored target-language version is loaded again and
                // edited, as a block or a page, under the same property rules as above.
                if (translatedArticleNodeValues?.Count > 0)
                {
                    if (contentInstance is BlockData)
                    {

                        BlockData localizedContent = _contentRepository.Get<IContent>(contentLink, targetCulture) as BlockData;
                        localizedContent = localizedContent.CreateWritableClone();
                        if (localizedContent != null)
                        {
                            foreach (var property in translatedArticleNodeValues)
                            {

                                if (!string.IsNullOrWhiteSpace(property.Value))
                                {
                                    var firstOrDefault = localizedContent.Property.FirstOrDefault(x => x.Name == property.Key);
                                    var name = firstOrDefault != null ? firstOrDefault.GetOriginalType().Name : null;
                                    if (firstOrDefault != null && !name.Contains("PropertyBlock"))
                                    {
                                        string type = localizedContent.Property[property.Key]?.GetOriginalType().Name;
                                        switch (type)
                                        {
                                            case "PropertyXhtmlString":
                                            case "MainBody":
                                                localizedContent.Property[property.Key].Value = new XhtmlString(property.Value);
                                                break;
                                            case "PropertyStringList":
                                                string[] res = property.Value.Split(new[] { "--" }, StringSplitOptions.None);
                                                List<string> stringlist = new List<string>(res);
                                                localizedContent.Property[property.Key].Value = stringlist;
                                                break;
                                            default:
                                                localizedContent.Property[property.Key].Value = property.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        _contentRepository.Save(localizedContent as IContent, actionType, EPiServer.Security.AccessLevel.NoAccess);
                    }
                    else
                    {
                        try
                        {
                            // A writable clone of the stored target-language page receives the
                            // values.
                            PageData localizedContent = _contentRepository.Get<PageData>(contentLink, targetCulture).CreateWritableClone();

                            foreach (var property in translatedArticleNodeValues)
                            {

                                if (!string.IsNullOrWhiteSpace(property.Value))
                                {
                                    var firstOrDefault = localLanguageBranch.Property.FirstOrDefault(x => x.Name == property.Key);
                                    var name = firstOrDefault != null ? firstOrDefault.GetOriginalType().Name : null;
                                    if (firstOrDefault != null && !name.Contains("PropertyBlock"))
                                    {
                                        string type = localizedContent.Property[property.Key]?.GetOriginalType().Name;
                                        switch (type)
                                        {
                                            case "PropertyXhtmlString":
                                            case "MainBody":
                                                localizedContent.Property[property.Key].Value = new XhtmlString(property.Value);
                                                break;
                                            case "PropertyStringList":
                                                string[] res = property.Value.Split(new[] { "--" }, StringSplitOptions.None);
                                                List<string> stringlist = new List<string>(res);
                                                localizedContent.Property[property.Key].Value = stringlist;
                                                break;
                                            default:
                                                localizedContent.Property[property.Key].Value = property.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                            _contentRepository.Save(localizedContent, actionType, EPiServer.Security.AccessLevel.NoAccess);
                        }
                        catch (Exception ex)
                        {
                            // Logged and rethrown, so a failed save ends the whole run.
                            _logger.Error(MessageConstants.TranslatorNameInLog + " save action publish st:"+ex.Message);
                            throw;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Method to fetch DALDAVEL projects
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private async Task<string> FetchProjects(string url, string token = "")
        {
            // Uses its own repository and context, separate from the job's shared field; the
            // context is disposed once the configuration is read.
            var dbContext = new DALDAVEL_DbContext();
            var db = new DALDAVELRepository(dbContext);
            // Only the first configuration row is used; with none, baseURL and
            // translationActionType keep their previous values.
            var configurations = db.GetConfigurations().FirstOrDefault();
            dbContext.Dispose();
            if (configurations != null)
            {
                baseURL = configurations.BaseUrl;
                translationActionType = configurations.SelectedTranslationActionType;
            }
            // A url that already contains "https" anywhere is used as given; otherwise it is
            // appended to baseURL, so "/projects/42" becomes baseURL followed by "/projects/42".
            url = url.Contains("https") ? url : string.Format("{0}{1}", baseURL, url);
            string responseContent = string.Empty;
            try
            {
                using (var client = new HttpClient())
                {
                    // A non-empty token argument wins; otherwise a fresh token is requested.
                    accessToken = !string.IsNullOrEmpty(token) ? token : _daldavelApiHelper.GetAuthorizeToken().Message;
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

                    var response = await client.GetAsync(new Uri(url)).ConfigureAwait(false);
                    // Blocks while reading the body, even after the awaited request.
                    responseContent = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                        _logger.Debug("API response" + responseContent);
                        return responseContent;
                    }
                    else
                    {
                        _logger.Error(MessageConstants.TranslatorNameInLog + "Failed to retrieve the API response" + response.Content?.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
                return string.Empty;
            }
            // A non-success status still returns the body read above, while an exception returns
            // an empty string.
            return responseContent;
        }

        /// <summary>
        /// Method to download the Target xml file from DALDAVEL.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="fileId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private string DownloadFile(string projectId, string fileId, string token = "")
        {
            try
            {
                // Creates the download folder on first use.
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                
                // Depends on baseURL from an earlier FetchProjects call; the request goes to
                // baseURL + "/files/" + projectId + "/" + fileId.
                var client = new RestClient(baseURL + "/files/" + projectId + "/" + fileId);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                // Kept in the shared field because AddHeader reads the token from there, so this
                // must run before AddHeader.
                accessToken = string.IsNullOrEmpty(token) ? _daldavelApiHelper.GetAuthorizeToken().Message : token;
                AddHeader(fileId, request);
                var fileBytes = client.DownloadData(request);
                // The path check in GetDownloadFilePath throws for an id that would leave the
                // folder, and the catch below turns that into a failed download.
                fileBytes.SaveAs(GetDownloadFilePath(fileId));
                // Returning the id signals success to Execute; the empty string below signals
                // failure.
                return fileId;
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
                return string.Empty;
            }

        }
        /// <summary>
        /// Builds the full path of the folder plus fileId plus ".xml" and refuses any path outside
        /// the download folder. The base gets a trailing separator, so a sibling folder such as
        /// "DownloadOld" cannot pass the prefix test, and an id like "..\x" resolves outside the
        /// folder and throws InvalidOperationException. For fileId "abc" the result is the folder's
        /// full path followed by "abc.xml".
        /// </summary>
        private string GetDownloadFilePath(string fileId)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string filePath = Path.GetFullPath(folderPath + fileId + ".xml");
            // The prefix test ignores case.
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("The file name resolves outside the download folder: " + fileId);
            }
            return filePath;
        }
        /// <summary>
        /// Adds the bearer token from the shared accessToken field, plus fileName and mimeType
        /// parameters; on a GET request RestSharp sends these parameters in the query string.
        /// </summary>
        private void AddHeader(string fileId, RestRequest request)
        {
            request.AddHeader("Authorization", "bearer " + accessToken);
            request.AddParameter("fileName", fileId);
            request.AddParameter("mimeType", "application/xml");
        }
        /// <summary>
        /// True for anything that is neither PageData nor BlockData, including null.
        /// </summary>
        private bool IsNonTranslatableType(IContent type)
        {
            return !(type is PageData || type is BlockData);
        }
    }
}
