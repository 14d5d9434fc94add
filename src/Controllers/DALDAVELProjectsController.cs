/*
 * Builds the paged project list for the admin view, and admin access is enforced by the
 * DALDAVELController base class before any action runs. Index turns the page number and optional
 * status into a list URL, fetches the JSON through the API helper, maps each project to a display
 * row and then filters that page by name and status. Any failure, whether a reported API error or
 * a thrown exception, still returns the view with an error message in ViewData and whatever list
 * was built so far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using DALDAVEL.Constants;
using DALDAVEL.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EPiServer.Logging;
using DALDAVEL.HelperRepository;

namespace DALDAVEL.Controllers
{
    /// <summary>
    /// Represents a controller for managing DALDAVEL projects.
    /// </summary>
    public class DALDAVELProjectsController : DALDAVELController
    {
        /// <summary>
        /// One helper per controller instance; every call in Index goes through it.
        /// </summary>
        private readonly RWSAPIHelper _daldavelApiHelper = new RWSAPIHelper();
        // Defining timezone
        TimeZone curTimeZone = TimeZone.CurrentTimeZone;

        /// <summary>
        /// Static, so every request shares one logger.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetLogger();

        /// <summary>
        /// Method calls to show project list from daldavel service object.
        /// </summary>

        /// <param name="search">search by text</param>
        /// <param name="StatusList">search by project status</param>
        /// <param name="pageNumber">page number</param>
        /// <returns></returns>
        // GET: Projects
        public ActionResult Index(string search, string StatusList, int pageNumber = 1)
        {
            // A "-1" selection means all statuses and becomes empty here, so from this point a
            // missing status and "-1" take the same path.
            StatusList = StatusList == "-1" ? string.Empty : StatusList;
            ProjectDetailList projectsList = new ProjectDetailList();
            try
            {
                int pageSize = 10;
                List<ProjectDetails> jResult = null;
                string reasonPhrase = string.Empty;
                string url;
                // Status list
                if (string.IsNullOrEmpty(StatusList) || StatusList == "-1")
                {
                    // Paging is done on the server: for pageNumber 3 with pageSize 10 this sends
                    // $skip=20&$top=10.
                    url = string.Format("/projects/list?$skip={0}&$top={1}&$orderBy=CreatedDate desc", (pageNumber - 1) * pageSize, pageSize);
                }
                else
                {
                    // StatusList must parse as an int, otherwise Convert throws and the catch
                    // handles it; a number with no enum member gives a null name and an empty path
                    // segment.
                    string val = Enum.GetName(typeof(DALDAVELEnumConfig.ProjectStatusEnum), Convert.ToInt32(StatusList));
                    url = string.Format("/projects/list/{0}?$skip={1}&$top={2}&$orderBy=CreatedDate desc", val, (pageNumber - 1) * pageSize, pageSize);
                }


                // A non-empty reasonPhrase marks failure, and its text is read as JSON with a
                // Message property; text that is not JSON throws and ends in the catch.
                string result = _daldavelApiHelper.GetCallService(url, out reasonPhrase);
                if (!string.IsNullOrEmpty(reasonPhrase))
                {
                    dynamic results = JObject.Parse(reasonPhrase);
                    ViewData["Error"] = MessageConstants.WrongConfigurationDetails + results.Message;
                    return View(projectsList);
                }

                // A body of "null" gives a null jResult, which leads to an empty list and no
                // further pages.
                jResult = JsonConvert.DeserializeObject<List<ProjectDetails>>(result);

                List<DALDAVELProjectDetailListModel> projectdetails = new List<DALDAVELProjectDetailListModel>();
                if (jResult != null)
                {
                    foreach (DALDAVEL.Models.ProjectDetails project in jResult)
                    {
                        DALDAVELProjectDetailListModel projectRow = new DALDAVELProjectDetailListModel();
                        // Missing dates are replaced with the current time, so rows without them
                        // show "now".
                        projectRow.ProjectCreationDate = project.CreatedDate ?? DateTime.Now;
                        projectRow.ProjectName = project.Name;
                        projectRow.ProjectDelivered = project.DeliveredDate ?? DateTime.Now;
                        projectRow.ProjectDueDate = project.DueDate ?? DateTime.Now;
                        projectRow.ProjectOption = project.ProjectOptionName;
                        projectRow.Status = project.Status;

                        // Target culture codes are joined with commas, for example de-DE then
                        // fr-FR gives "de-DE,fr-FR"; a null TargetLanguages throws and is caught
                        // below.
                        foreach (DALDAVEL.Models.LanguageInfo targetLanguage in project.TargetLanguages)
                        {
                            projectRow.Language = !string.IsNullOrEmpty(projectRow.Language) ? string.Join(",", projectRow.Language, targetLanguage.CultureCode) : targetLanguage.CultureCode;
                        }

                        projectdetails.Add(projectRow);
                    }
                }
                // Filtering applies only to the ten rows of this page. With no search text and no
                // status, the server order is kept. Otherwise an empty search matches every name,
                // and without a status the rows are also sorted newest first. A row with a null
                // name throws here.
                if (search == null && (StatusList == "-1" || StatusList == null))
                {
                    projectsList.DetailList = projectdetails.ToList();
                }
                else
                {
                    var searchText = (search ?? "").ToLower();
                    projectsList.DetailList = string.IsNullOrEmpty(StatusList) ? projectdetails.OrderByDescending(x => x.ProjectCreationDate).Where(x => x.ProjectName.ToLower().Contains(searchText)).ToList() : projectdetails.Where(x => x.ProjectName.ToLower().Contains(searchText) && x.Status == int.Parse(StatusList)).ToList();

                }
                // A full page of ten is taken to mean more pages may follow; an exact multiple
                // gives one more empty page. An empty body gives no list and no more pages.
                ViewBag.HasMoreItems = (jResult?.Count() == pageSize);
                // These paging values let the view show its page position and navigation.
                ViewBag.CurrentPage = pageNumber;
                ViewBag.PageSize = pageSize;
                ViewBag.CurrentPageItemCount = projectsList.DetailList.Count();
                return View(projectsList);
            }
            catch (Exception ex)
            {
                // The error is logged with a fixed prefix, and the raw exception message is also
                // shown to the user unless it is empty.
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return View(projectsList);
            }
        }

        /// <summary>
        /// Get description from enum values
        /// </summary>
        /// <param name="value">enum value</param>
        /// <returns></returns>
        public static string GetDescriptionFromEnum(Enum value)
        {
            // value must be one defined member: a combined or undefined value prints as text with
            // no matching field, GetField returns null and the chain throws.
            DescriptionAttribute attribute = value.GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;
            // Members without a DescriptionAttribute fall back to their own name.
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
