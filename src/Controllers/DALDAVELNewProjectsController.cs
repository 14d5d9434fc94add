/*
 * Lets an editor pick site pages and blocks and send their text to a translation service as a new
 * project. The GET Index loads project options and language pairs from /projects/options and
 * builds a flat tree of the site's pages and the blocks in their content areas, serialized to JSON
 * for the view. The POST Index writes one XML file per checked node, uploads each one, creates the
 * project from the returned file ids and the chosen option's metadata, and records it through the
 * repository. Failures are logged and shown through ViewData, or passed across a redirect in the
 * message and errorMessage values.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALDAVEL.Constants;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Xml;

namespace DALDAVEL.Controllers
{
    public class DALDAVELNewProjectsController : DALDAVELController
    {
        DALDAVELRepository db;
        RWSAPIHelper _daldavelApiHelper;
        /// <summary>
        /// Used by GetTargetList to check whether a selected node is a block and to read the name
        /// of its parent.
        /// </summary>
        IContentRepository _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
        IContentTypeRepository _contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();

        /// <summary>
        /// Physical upload folder shared by CreateXMLFile, UploadFiletoServer and Readfiledata.
        /// Each of them appends the bare file name to it, so the path depends on the trailing
        /// slash.
        /// </summary>
        string folderPath = HostingEnvironment.MapPath("~/DALDAVEL/Upload/");

        public DALDAVELNewProjectsController(DALDAVELRepository configurationRepository, RWSAPIHelper daldavelApiHelper)
        {
            db = configurationRepository;

            _daldavelApiHelper = daldavelApiHelper;
        }

        /// <summary>
        /// Fills the form. The option list and language lists come from the service, and the page
        /// tree comes from GetAllContentTypes. message and errorMessage are how the POST action
        /// reports back after it redirects here.
        /// </summary>
        public ActionResult Index(string message, string errorMessage)
        {
            DALDAVELProject result = new DALDAVELProject();
            try
            {
                string errorMsg = string.Empty;
                string restResult = _daldavelApiHelper.GetCallService("/projects/options", out errorMsg);
                 // The helper returns its failure as JSON text with a Message member. Returning
                 // here skips the tree, so ViewBag.JsonItem stays unset on this path.
                 if (!string.IsNullOrEmpty(errorMsg))
                {
                    dynamic resultObject = JObject.Parse(errorMsg);
                    ViewData["Error"] = MessageConstants.WrongConfigurationDetails + resultObject.Message;
                    return View(result);
                }
               else if (!string.IsNullOrEmpty(restResult))
                {
                    var options = JsonConvert.DeserializeObject<List<API.Models.ProjectOptions>>(restResult);
                    result.ProjectOption = options.ConvertAll(project => new SelectListItem { Text = project.Name, Value = project.Id });
                    // Each pass assigns the lists rather than appending to them, so after the loop
                    // they hold only the language pairs of the last option.
                    foreach(var item in options)
                    {
                        // Pairs are grouped by display name and the first of each group is kept.
                        // For example, en→de and en→fr give a single "English" source entry.
                        result.SourceLanguage = item.LanguagePairs.ToList().ConvertAll(language => new SelectListItem { Text = language.Source.Name, Value = language.Source.Code })
                                                                   .GroupBy(s => s.Text).Select(grp => grp.FirstOrDefault()).OrderBy(s => s.Text).ToList();

                        result.UnSelectedLanguages = item.LanguagePairs.ToList().ConvertAll(language => new Languages { LanguageID = language.Target.Code, LanguageName = language.Target.Name })
                                                                       .GroupBy(s => s.LanguageName).Select(grp => grp.FirstOrDefault()).OrderBy(s => s.LanguageName).ToList();

                    }
                   
                }
                var targets = GetAllContentTypes();
                // The same block can sit in several content areas and so appear more than once in
                // the tree. Keeping the first node for each id gives the client tree unique ids.
                var distinct = from y in targets group y by y.id into g select g.First();
                ViewBag.JsonItem = JsonConvert.SerializeObject(distinct);
                if (!string.IsNullOrEmpty(message)) ViewData["Success"] = message;
                if (!string.IsNullOrEmpty(errorMessage)) ViewData["Error"] = errorMessage;

                return View(result);
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                // An exception with an empty message falls back to the generic text.
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return View(result);
            }
        }

        /// <summary>
        /// ID is excluded from binding, so a posted ID value never reaches the model.
        /// </summary>
        [HttpPost]
        public ActionResult Index([Bind(Exclude = "ID")] DALDAVELProject _model)
        {
            try
            {
                // An invalid form is redisplayed. The option and language lists are not posted
                // back, so they are fetched again in the same way as on the GET.
                if (!ModelState.IsValid)
                {
                    string errorMsg = string.Empty;
                    string restResult = _daldavelApiHelper.GetCallService("/projects/options",out errorMsg);
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        dynamic resultObject = JObject.Parse(errorMsg);
                        ViewData["Error"] = MessageConstants.WrongConfigurationDetails + resultObject.Message;
                        return View("Index", _model);
                    }
                    else if (!string.IsNullOrEmpty(restResult))
                    {
                       var options = JsonConvert.DeserializeObject<List<API.Models.ProjectOptions>>(restResult);
                        // The due date is reset to today whenever the form is redisplayed.
                        _model.DueDate = DateTime.Today;
                        _model.ProjectOption = options.ToList().ConvertAll(a =>
                        {
                            return new SelectListItem()
                            {
                                Text = a.Name.ToString(),
                                Value = a.Id.ToString()
                            };
                        });
                        foreach (var item in options)
                        {
                            _model.SourceLanguage = item.LanguagePairs.ToList().ConvertAll(a =>
                            {
                                return new SelectListItem()
                                {
                                    Text = a.Source.Name,
                                    Value = a.Source.Code,
                                };
                            });

                            _model.SourceLanguage = _model.SourceLanguage.GroupBy(s => s.Text).Select(grp => grp.FirstOrDefault()).OrderBy(s=>s.Text).ToList();

                            _model.UnSelectedLanguages = item.LanguagePairs.ToList().ConvertAll(a =>
                            {
                                return new Languages()
                                {
                                    LanguageID = a.Target.Code,
                                    LanguageName = a.Target.Name,
                                    Selected=false

                                };
                            }).GroupBy(s => s.LanguageName).Select(grp => grp.FirstOrDefault()).OrderBy(s=>s.LanguageName).ToList();
                        }
                      
                    }

                    var targets = GetAllContentTypes();

                    // The first node per id, as on the GET, so the client tree gets unique ids.
                    ViewBag.JsonItem = JsonConvert.SerializeObject(targets.GroupBy(y => y.id).Select(g => g.First()));
                    return View("Index", _model);
                }

                // TargetPages holds the client tree's checked nodes as a JSON string, which is
                // parsed before parents are added to it.
                _model.TargetPagesList = JsonConvert.DeserializeObject<List<TreeViewNode>>(_model.TargetPages);
                _model.TargetPagesList = GetTargetList(_model);
                string errorMsg1 = string.Empty;
                List<string> savedfilesid = new List<string>();
                foreach (TreeViewNode item in _model.TargetPagesList)
                {
                    // A node with id 1 is skipped, so no file is made or uploaded for it.
                    if (item.id == 1) continue;
                    PageReference _CurrentpageLink = new PageReference(item.id);

                    // Blocks get a PageReference too, because only the id is needed to load any
                    // content item.
                    var blockProperties = _contentLoader.Get<IContent>(_CurrentpageLink).Property.ToList();
                    var contentName = _contentLoader.Get<IContent>(_CurrentpageLink).Name;

                    // The list of allowed value types starts with "IList`1" so that list
                    // properties always pass the filter. The configured page and block type names
                    // from the repository are added after it.
                    var propertydata = new DALDAVEL.Entity.propertydata { MyPropertyID = 10000, MyPropertyName = "IList`1" };
                    List<DALDAVEL.Entity.propertydata> configurationproperties = new List<DALDAVEL.Entity.propertydata> { propertydata };
                  
                    var pageblocktypes = db.GetConfigurationDetails();

                    foreach (var p in pageblocktypes)
                    {
                        var property = new DALDAVEL.Entity.propertydata { MyPropertyID = p.PageBlockContentTypePKId, MyPropertyName = p.PageBlockContentTypeName };
                        configurationproperties.Add(property);
                    }
                    // A property is kept when the name of its value type matches an allowed name.
                    // For example, a property whose value type is named "IList`1" passes even if
                    // no configuration exists.
                    var finalproperties = blockProperties.Where(x => configurationproperties.Any(y => y.MyPropertyName == x.PropertyValueType.Name));
                    
                    //Method to build the right pageblock object
                    String fileNametoUpload = CreateXMLFile(item.id, finalproperties);

                    // The upload is made against the selected project option, and a failure of any
                    // node stops the whole POST.
                    var uploadResponse = UploadFiletoServer(fileNametoUpload, _model.SelectedProjectOptionId, out errorMsg1);

                    if (!string.IsNullOrEmpty(errorMsg1))
                    {
                        dynamic resultObject = JObject.Parse(errorMsg1);
                        ViewData["Error"] = MessageConstants.WrongConfigurationDetails + resultObject.Message;
                        // ViewData does not survive the redirect. The text reaches the next
                        // request through errorMessage, which the GET copies into ViewData.
                        return RedirectToAction("Index", new { errorMessage = MessageConstants.CommonErrorMessage + resultObject.Message});
                        
                    }
                    // One upload can return several file entries. All of their ids are collected
                    // for the project.
                    var listofFileId = JsonConvert.DeserializeObject<List<DALDAVELProjectUploadFileRoot>>(uploadResponse);

                    foreach (var uploadedFile in listofFileId)
                    {

                        savedfilesid.Add(uploadedFile.FileId);
                    }
                }
              
                // The error text is cleared so that a leftover value from the upload loop is not
                // read as an options failure.
                errorMsg1 = string.Empty;

                // Options are fetched again here to read the metadata of the option the user
                // chose.
                var jobOptions = _daldavelApiHelper.GetCallService("/projects/options", out errorMsg1);
                if (!string.IsNullOrEmpty(errorMsg1))
                {
                    dynamic resultObject = JObject.Parse(errorMsg1);
                    ViewData["Error"] = MessageConstants.WrongConfigurationDetails + resultObject.Message;
                    return RedirectToAction("Index", new { errorMessage = MessageConstants.WrongConfigurationDetails });
                }
                List<API.Models.MetaData> metaDataList = new List<API.Models.MetaData>();

                if (!string.IsNullOrEmpty(jobOptions)) {
                    var options = JsonConvert.DeserializeObject<List<API.Models.ProjectOptions>>(jobOptions);
                    var selectedOption = options.Where(c => c.Id == _model.SelectedProjectOptionId).FirstOrDefault();
                    // If no option matches the posted id, selectedOption is null and this loop
                    // throws. The catch below then redisplays the form with the exception text.
                    foreach (var data in selectedOption.Metadata)
                    {
                        API.Models.MetaData metaData = new API.Models.MetaData();
                        metaData.Id = data.Id;
                        metaData.Value = data.Value;
                       
                        metaDataList.Add(metaData);
                    }


                }
                // CreateProject returns null when the service refuses the project or the call
                // throws, which leads to the generic error redirect.
                var res = CreateProject(_model, savedfilesid, metaDataList);
                if (res != null)
                {
                    var projectDetails = JsonConvert.DeserializeObject<Entity.DALDAVELProjectDetails>(res);
                    
                    // The service's project details are stored together with the posted model.
                    // Only after that does the success message go out through the redirect.
                    db.SaveProjectDetails(projectDetails, _model);
                    ViewData["Success"] = MessageConstants.ProjectCreateMessage;
                    return RedirectToAction("Index", new { message = MessageConstants.ProjectCreateMessage });
                }
                else
                {
                    ViewData["Error"] = "Something went wrong!";
                    return RedirectToAction("Index",new { errorMessage = "Something went wrong!!" });
                }
            }

            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                // Unlike the invalid-form path, this return does not reload the option lists, so
                // the form comes back with whatever the post bound.
                return View("Index", _model);
            }
        }

        /// <summary>
        /// Returns the selected nodes plus the parent of every selected block that is not already
        /// in the list. For example, if block 42 under page 7 is checked and 7 is not, a node for 7
        /// is added unchecked, with no parent and with the page's name.
        /// </summary>
        private List<TreeViewNode> GetTargetList(DALDAVELProject _model)
        {
            List<TreeViewNode> resultNodes = new List<TreeViewNode>();

            // The results go into a separate list, so nodes can be added while the posted list is
            // being enumerated.
            resultNodes.AddRange(_model.TargetPagesList);



            foreach (var item in _model.TargetPagesList)
            {
                var parentReference = new ContentReference(item.id);

                if (_contentRepository.Get<IContent>(parentReference) is BlockData && item.parent != null)
                {
                    ContentReference parent = new ContentReference(item.parent.Value);
                    IContent content = _contentRepository.Get<IContent>(parent);
                    // The check runs against the growing result list, so two blocks that share a
                    // parent add it only once.
                    if (!resultNodes.Any(y => y.id == item.parent))
                    {
                        resultNodes.Add(new TreeViewNode()
                        {
                            id = item.parent.Value,
                            isChecked = false,
                            parent = null,
                            text = content.Name
                        });
                    }

                }

            }

            return resultNodes;

        }

        #region ContentTypesMethod
        /// <summary>
        /// Builds the whole tree depth first from the root page of the current site, or from the
        /// first defined site when there is no current one. On an exception it returns the nodes
        /// gathered so far.
        /// </summary>
        private List<TreeViewNode> GetAllContentTypes()
        {
            var targets = new List<TreeViewNode>();
            try
            {
              
                var startpage = SiteDefinition.Current
            ?? _siteDefinitionRepo.Value.List().FirstOrDefault();


                // If no site is found at all, startpage is null, and the catch returns an empty
                // list.
                AddContentItemstoTreeNodes(startpage.RootPage, targets);
                return targets;
            }

            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return targets;
            }
        }

        /// <summary>
        /// Adds a node for the content, then the blocks in its content areas, then recurses into
        /// its child pages with this item's id as their parent. An exception drops this item's
        /// remaining subtree, while its siblings are still visited.
        /// </summary>
        private void AddContentItemstoTreeNodes(ContentReference page, List<TreeViewNode> nodes, int? parent = null)
        {
            try
            {
                IContent newpage = _contentLoader.Get<IContent>(page);

                nodes.Add(new TreeViewNode
                {
                    id = newpage.ContentLink.ID,
                    parent = parent,
                    text = newpage.Name

                });


                // Reflection runs on the base type of the runtime type, and only the public
                // ContentArea properties found there are passed on.
                var properties = newpage.GetType()
        .BaseType?.GetProperties().Where(property => property.PropertyType == typeof(ContentArea)).ToList();


                if (properties?.Count > 0)
                {
                    AddBlockDataToPage(nodes, newpage, properties);
                }


                // In a for each loop we check all the children of the currentpage, 
                foreach (var child in GetChildren(page))
                {
                    // When GetChildren returns null after a failure, this foreach throws, and the
                    // catch below absorbs it.
                    AddContentItemstoTreeNodes(child.ContentLink, nodes, page.ID);

                }

            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;

            }

        }

        static readonly IContentLoader _contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();

        /// <summary>
        /// The site repository is resolved only on first use, when no current site exists.
        /// </summary>
        private static readonly Lazy<ISiteDefinitionRepository> _siteDefinitionRepo = new Lazy<ISiteDefinitionRepository>(
      () => ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>());
        static readonly ILogger _logger = LogManager.GetLogger();

        /// <summary>
        /// For each ContentArea property that the content also holds as a stored property, adds
        /// every block in the area as a child node marked "(B)". It then walks each block's own
        /// content areas. One exception ends the walk over all remaining areas of this page.
        /// </summary>
        private static void AddBlockDataToPage(List<TreeViewNode> nodes, IContent startpage, List<PropertyInfo> contentAreaList)
        {
            try
            {
                foreach (var config in contentAreaList)
                {
                    if (!startpage.Property.Contains(config.Name)) continue;

                    var area = (ContentArea)startpage.Property[config.Name].Value;
                    // An empty area holds a null value, which is treated as no items.
                    var contentItems = area?.FilteredItems ?? Enumerable.Empty<ContentAreaItem>();

                    foreach (var item in contentItems)
                    {
                        var content = _contentLoader.Get<IContent>(item.ContentLink);
                        // Items in the area that are not blocks, such as pages, are left out of
                        // the tree at this level.
                        if (content is BlockData)
                        {
                            nodes.Add(new TreeViewNode
                            {
                                id = item.ContentLink.ID,
                                parent = startpage.ContentLink.ID,
                                text = content.Name + "(B)"
                            });

                            // Every public property is passed on. AddChildBlockNodes ignores those
                            // that are not of type ContentArea.
                            var blockProperties = content.GetType().BaseType?.GetProperties();
                            foreach (System.Reflection.PropertyInfo blockProperty in blockProperties)
                            {
                               AddChildBlockNodes(nodes, item, content, blockProperty);

                            }
                        }
                    }
                }

            } catch(Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
            }
        }

        /// <summary>
        /// Recursively adds the items of a block's content area as children of that block, each
        /// marked "(B)". Unlike AddBlockDataToPage, it adds items without checking that they are
        /// blocks.
        /// </summary>
        private static void AddChildBlockNodes(List<TreeViewNode> nodes,
                                               ContentAreaItem contentAreaItem,
                                               IContent item,
                                               PropertyInfo blockProperty)
        {
            try
            {
                if (blockProperty != null && blockProperty.PropertyType == typeof(ContentArea))
                {
                    var childarea = (ContentArea)item.Property[blockProperty.Name].Value;
                    var block = childarea?.FilteredItems ?? Enumerable.Empty<ContentAreaItem>();
                    foreach (var child in block)
                    {
                        var childItem = _contentLoader.Get<IContent>(child.ContentLink);

                        nodes.Add(new TreeViewNode
                        {
                            id = child.ContentLink.ID,
                            parent = contentAreaItem.ContentLink.ID,
                            text = childItem.Name + "(B)"
                        });
                        // Here reflection runs on the runtime type itself, not on its base type.
                        var innerProps = childItem.GetType().GetProperties().Where(p => p.PropertyType == typeof(ContentArea));

                        foreach (System.Reflection.PropertyInfo property in innerProps)
                        {
                            AddChildBlockNodes(nodes, child, childItem, property);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
            }
        }
        /// <summary>
        /// Returns the child pages except those whose page type name is "SysRecycleBin". It returns
        /// null when loading fails.
        /// </summary>
        private IEnumerable<IContent> GetChildren(ContentReference CurrentPage)
        {
            IEnumerable<IContent> children;

            try
            {
                IEnumerable<PageData> childrenIdList = _contentLoader.GetChildren<PageData>(CurrentPage);
                // The filter is lazy, so it is applied when the caller enumerates the result.
                children = childrenIdList.Where(child => child.PageTypeName != "SysRecycleBin");
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                children = null;
            }
            return children;
        }

        #endregion
        /// <summary>
        /// Posts the XML file from the upload folder to /files/{jobOptionsId}. It returns the
        /// service response, the error text when the service reports one, or null on an exception.
        /// </summary>
        private string UploadFiletoServer(string filename, string jobOptionsId,out string ErrorMsg)
        {
            ErrorMsg = string.Empty;
            try
            {
                bool exists = System.IO.Directory.Exists(folderPath);
                if (!exists)
                    System.IO.Directory.CreateDirectory(folderPath);

                API.Models.FileUpload fileUpload = new API.Models.FileUpload();
                fileUpload.fileName = filename;
                fileUpload.mimeType = "application/xml";
                // The file field carries the full local path, not the file contents.
                fileUpload.file = folderPath + filename;
                string response = _daldavelApiHelper.PostXMLCallService("/files/" + jobOptionsId, fileUpload,out ErrorMsg).ToString();
                // The response is written to the error log on every call, including successful
                // ones.
                _logger.Error(MessageConstants.CommonErrorMessage + response);
                if (!string.IsNullOrEmpty(ErrorMsg))
                {
                    dynamic resultObject = JObject.Parse(ErrorMsg);
                    _logger.Error(MessageConstants.CommonErrorMessage + ErrorMsg);
                    ViewData["Error"] = MessageConstants.CommonErrorMessage + resultObject.Message;
                    // The error text is also handed back through the out parameter, and Index
                    // checks that parameter before reading the return value.
                    return ErrorMsg;
                }

                return response;

            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return null;
            }

        }

        /// <summary>
        /// Reads the file as UTF-8 and returns its text. Parsing it into an XmlDocument first makes
        /// text that is not well-formed XML fail into the catch, which returns null.
        /// </summary>
        string Readfiledata(string filename)
        {
            try
            {


                var path = folderPath + filename;

                XmlDocument xdoc = new XmlDocument();
                string rss = string.Empty;
                using (StreamReader streamReader = new StreamReader(path, Encoding.UTF8))
                {
                    rss = streamReader.ReadToEnd();
                }
                xdoc.LoadXml(rss);
                return rss;

            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return null;
            }

        }

        /// <summary>
        /// Builds the project payload and posts it to the service. It returns the raw response, or
        /// null when the service refuses it or on any exception.
        /// </summary>
        private string CreateProject(DALDAVELProject _model, List<string> savedfilesid, List<API.Models.MetaData> metaDataList)
        {
            try
            {
                List<API.Models.CreateFile> files = new List<API.Models.CreateFile>();

                foreach (var id in savedfilesid)
                {
                    // Every uploaded file gets the same targets. The comma list is split, so
                    // "de-DE,fr-FR" gives two target languages.
                    API.Models.CreateFile createfile = new API.Models.CreateFile
                    {
                        fileId = id,
                        targets = _model.SelectedLanguagesID.Split(',')
                    };


                    files.Add(createfile);
                }

                API.Models.CreateProject createProject = new API.Models.CreateProject
                {

                    Name = _model.ProjectName,
                    Description = _model.ProjectDescription,
                    DueDate = _model.DueDate,
                    ProjectOptionsId = _model.SelectedProjectOptionId,

                    SrcLang = _model.SelectedSourceLanguageId,
                    Files = files,
                    MetaData = metaDataList
                };

                string JSONresult;
                System.Web.Script.Serialization.JavaScriptSerializer javaScriptSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The payload is serialized with JavaScriptSerializer, so the JSON member names
                // follow the property names of CreateProject as they are written.
                JSONresult = javaScriptSerializer.Serialize(createProject);


                return _daldavelApiHelper.PostCallService("/projects", JSONresult);


            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Writes the translatable properties of one page or block to a new XML file in the upload
        /// folder and returns the file name. It returns null if anything throws, including creating
        /// the folder or writing an element.
        /// </summary>
        private string CreateXMLFile(int pageblockID, IEnumerable<PropertyData> finalproperties)
        {
            try
            {
                bool exists = System.IO.Directory.Exists(folderPath);

                if (!exists)
                    System.IO.Directory.CreateDirectory(folderPath);

                // The name carries the content id and a timestamp to the second, for example
                // "LOC_TRANSLATE_42_" followed by the date and time. Two files for the same id
                // within one second get the same name, and the second file replaces the first.
                var filename = string.Format("LOC_TRANSLATE_{0}_{1:yyyy-MM-dd_HH_mm_ss}.xml", pageblockID, DateTime.Now);


                using (XmlWriter writer = XmlWriter.Create(folderPath + filename))
                {
                    writer.WriteStartElement("articles");
                    writer.WriteStartElement("article");
                    // The second argument of WriteStartElement is a namespace. The id is written
                    // as a value by the pageId attribute below.
                    writer.WriteStartElement("id", pageblockID.ToString());

                    writer.WriteAttributeString("pageId", pageblockID.ToString());

                    writer.WriteStartElement("fields");

                    foreach (var item in finalproperties)
                    {
                        // Keys listed as not to translate are skipped by name, and types listed as
                        // not to translate are skipped by value type name. Values that are blocks
                        // are skipped as well, because blocks are sent as tree nodes of their own.
                        if (DataConstant.keysNotToTranslate.Contains(item.Name)) continue;

                        if (!(DataConstant.typesNotToTranslate.Contains(item.PropertyValueType.Name)) && !(item.Value is BlockData))
                        {
                            Writepropertiestoxmlfile(writer, item);

                        }

                    }
                    // Only the fields element is closed here. The article, articles and id
                    // elements, which are still open, are closed when the writer is disposed at
                    // the end of the using block.
                    writer.WriteEndElement();

                    writer.Flush();

                }
                return filename;
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return null;
            }

        }

        /// <summary>
        /// Writes one field as an element named after the property, its text in a CDATA section. A
        /// list of strings is joined with "--", for example ["a","b"] becomes "a--b". A null list,
        /// or a list of anything but strings (references, numbers), writes nothing, while any
        /// other null value writes an empty section.
        /// </summary>
        private void Writepropertiestoxmlfile(XmlWriter writer, PropertyData items)
        {

            // Only the type name is compared, so any generic IList<T> property enters this branch.
            if(items.PropertyValueType.Name.Equals("IList`1"))
            {
                if (items.Value is IList<string>)
                {
                    string contentDataTxt = string.Join("--", (IList<string>)items.Value);

                    writer.WriteStartElement(items.Name);
                    writer.WriteCData(contentDataTxt);
                    writer.WriteEndElement();
                }
                
            }
            else
            {
                writer.WriteStartElement(items.Name);
                writer.WriteCData(items.Value?.ToString());
                writer.WriteEndElement();
            }
           
        }

        /// <summary>
        /// Called by the view when a project option is chosen. It returns the source and target
        /// lists for that option, keeping only the pairs whose target culture code is in the
        /// repository's language map.
        /// </summary>
        [HttpGet]
        public JsonResult GetSourceTargetLanguage(string item)
        {
            DALDAVELProject project = new DALDAVELProject();
            try
            {
                if (!string.IsNullOrEmpty(item))
                {
                    var errorMsg = string.Empty;
                    var restResult = _daldavelApiHelper.GetCallService("/projects/options", out errorMsg);
                   
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        dynamic resultObject = JObject.Parse(errorMsg);
                        ViewData["Error"] = MessageConstants.WrongConfigurationDetails + resultObject.Message;
                     
                        // The service's error text is returned as a JSON string instead of a
                        // project, so the client has to handle both shapes.
                        return  Json(errorMsg, JsonRequestBehavior.AllowGet);
                    }
                    else if (!string.IsNullOrEmpty(restResult))
                    {
                        List<API.Models.ProjectOptions> options = JsonConvert.DeserializeObject<List<API.Models.ProjectOptions>>(restResult);
                        // item is a project option id. An id that matches no option leaves
                        // selectedOptions null, which throws in the query below and leads to the
                        // null return in the catch.
                        API.Models.ProjectOptions selectedOptions = options.Where(b => b.Id == item).FirstOrDefault();
                        var daldavelLanguageMap = db.GetConfigurationLanguageMap();

                        // This is an inner join, so pairs without a mapping are dropped. A pair
                        // that matches several mappings appears more than once until the grouping
                        // below removes the duplicates.
                        var result = (from languagep in selectedOptions.LanguagePairs
                                      join mapping in daldavelLanguageMap on languagep.Target.CultureCode equals mapping.DALDAVELLanguageCode
                                      select new { Sourcelanguage = languagep.Source, RWSlanguage = languagep.Target }).ToList();

                        project.SourceLanguage = result.ToList().ConvertAll(a =>
                        {
                            return new SelectListItem()
                            {
                                Text = a.Sourcelanguage.Name.ToString(),
                                Value = a.Sourcelanguage.Code.ToString()
                            };
                        }).
                        GroupBy(s => s.Text).Select(grp => grp.FirstOrDefault()).OrderBy(s => s.Text).ToList();

                        project.UnSelectedLanguages = result.ToList().ConvertAll(a =>
                        {
                            return new Languages()
                            {
                                LanguageID = a.RWSlanguage.Code,
                                LanguageName = a.RWSlanguage.Name,
                                Selected = false

                            };
                        }).GroupBy(s => s.LanguageName).Select(grp => grp.FirstOrDefault()).OrderBy(s => s.LanguageName).ToList();
                    }
                    return Json(project, JsonRequestBehavior.AllowGet);
                }
                // An empty or missing option id returns an empty project with no language lists.
                return Json(project, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return null;
            }
        }
    }
}
