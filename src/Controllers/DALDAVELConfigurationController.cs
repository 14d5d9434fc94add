/*
 * Serves the admin configuration page. The GET action merges saved settings, saved content-type
 * picks and saved language mappings from the repository with the property definitions and the
 * site's enabled languages into one DALDAVELConfigurations model. The POST action inserts or
 * updates that model, then requests an authorization token. It redirects back to the GET with a
 * status message, which the GET puts into ViewData as success or error text. When validation
 * fails, the POST rebuilds the lists itself and renders Index without redirecting. Both actions
 * build the language list the same way from a JSON mapping file.
 */
using EPiServer.DataAbstraction;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Newtonsoft.Json;
using DALDAVEL.API;
using DALDAVEL.Constants;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;
using DALDAVEL.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace DALDAVEL.Controllers
{



    /// <summary>
    /// Two actions share the name Index and are told apart by the HTTP verb attribute; the POST
    /// ends in a redirect to the GET, so refreshing the result page repeats a GET rather than the
    /// form post.
    /// </summary>
    public class DALDAVELConfigurationController : DALDAVELController
    {
        /// <summary>
        /// Static, so one logger instance serves every request; both catch blocks write to it.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetLogger();
        #region GET

        /// <summary>
        /// Injected repository that supplies configurations, saved property picks, saved language
        /// mappings and all property definitions, and saves or updates the posted configuration.
        /// </summary>
        readonly DALDAVELRepository db;
        /// <summary>
        /// Used only after a save or update, to request a token with the stored settings and report
        /// whether that worked.
        /// </summary>
        private readonly RWSAPIHelper _daldavelApiHelper;
        public DALDAVELConfigurationController(DALDAVELRepository configurationRepository, RWSAPIHelper daldavelApiHelper)
        {
            db = configurationRepository;
            _daldavelApiHelper = daldavelApiHelper;
        }


        /// <summary>
        /// Takes the status message that the POST sends as route values on redirect; its Status
        /// decides whether Message goes to ViewData Success or Error.
        /// </summary>
        [HttpGet]
        public ActionResult Index(DALDAVELStatusMessage statusMessage)
        {

            // Created outside the try so the catch block can still render the view with whatever
            // had been filled in before the failure.
            DALDAVELConfigurations list = new DALDAVELConfigurations();
            try
            {

                List<DALDAVELConfigurations> _configurationList = new List<DALDAVELConfigurations>();
                // Only the first row is read further down, so the settings act as a single record.
                _configurationList = db.GetConfigurations();
                // selected holds the saved content-type picks as pkID and name pairs,
                // languageMapData the saved pairs of site language code and mapped language code.
                var selected = db.GetConfigurationDetails();
                var languageMapData = db.GetConfigurationLanguageMap();

                // All property definitions; after the filter below, whatever is left becomes the
                // unselected list.
                List<DALDAVELTblPropertyDefinition> propList = db.GettblPropertiesDefinations();

                //Remove Duplicate
                if (propList != null && selected != null)
                {
                    // Drops every property definition whose pkID or name is already saved as
                    // selected, so an item never shows in both lists.
                    propList.RemoveAll(x => selected.Any(y => x.pkID == y.PageBlockContentTypePKId || x.Name == y.PageBlockContentTypeName));
                }

                list.UnSelectedList = new List<DALDAVELTblPropertyDefinition>();
                list.SelectedList = new List<DALDAVELTblPropertyDefinition>();

                // Keeps one definition per distinct Name, the first in list order, sorted by name;
                // e.g. (3,'Body'), (7,'Body'), (5,'Intro') gives (3,'Body'), (5,'Intro').
                list.UnSelectedList = propList.Select(s => s.Name).GroupBy(grp => grp).Select(grp => propList.Where(s => s.Name == grp.Key).FirstOrDefault()).OrderBy(s => s.Name).ToList() ?? new List<DALDAVELTblPropertyDefinition>();


                // The mapping file is read from the site folder on every request; if it is
                // missing, ReadAllText throws and the catch shows the exception message.
                var Languagevalue = System.IO.File.ReadAllText(Server.MapPath("~/DALDAVEL/DALDAVELFiles/SDLLanguagesMapping.json"));

                if (Languagevalue != null)
                {
                    // Yields a Languages list whose entries carry a two-letter LanguageCode, a
                    // Name and a list of Variants.
                    var resultObject = JsonConvert.DeserializeObject<RWSSDLLanguageMapping>(Languagevalue);

                    // Only languages enabled in the CMS admin are listed; each one adds one ID to
                    // the site list and one entry to the mapping list.
                    var enabledLanguages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled(); // After Enabled in Admin


                    // Map DALDAVEL Sdl list with Current Enabled  Languages
                    List<Language> mapDALDAVELLanguageList = new List<Language>();
                    List<string> EnabledEPILanguageList = new List<string>();

                    if (enabledLanguages != null)
                    {
                        foreach (var item in enabledLanguages)
                        {
                            EnabledEPILanguageList.Add(item.LanguageID);
                            // Matches on the two-letter ISO code only, so a branch whose culture
                            // is en-GB finds the file entry coded 'en', as would any other English
                            // branch.
                            var _match = resultObject.Languages.Where(x => x.LanguageCode == item.Culture.TwoLetterISOLanguageName).FirstOrDefault();

                            if (_match != null)
                            {
                                // A new Language is built from the file entry and tagged with this
                                // site language's ID, so the same file entry can serve several
                                // site languages.
                                Language modelLng = new Language
                                { Name = _match.Name, LanguageCode = _match.LanguageCode, Variants = _match.Variants, EpiEnabledLanguageCode = item.LanguageID };
                                mapDALDAVELLanguageList.Add(modelLng);
                            }
                            else
                            {
                                // With no match in the file, a one-variant entry is made from the
                                // site language itself, so every enabled language still appears in
                                // the mapping list.
                                var variants = new List<Variant>() { new Variant() { VariantCode = item.LanguageID, VariantName = item.Name } };
                                Language modelLng = new Language
                                { EpiEnabledLanguageCode = item.LanguageID, LanguageCode = item.Culture.TwoLetterISOLanguageName, Name = item.Name, Variants = variants };
                                mapDALDAVELLanguageList.Add(modelLng);
                            }
                        }
                    }

                    // Both language lists are set whether or not a saved configuration exists.
                    list.UnSelectedEPILanguageList = EnabledEPILanguageList;
                    list.UnSelectedMapDALDAVELLanguageList = mapDALDAVELLanguageList;
                    // A saved configuration fills in credentials, selected properties and selected
                    // languages; without one, the else branch sets defaults.
                    if (_configurationList != null && _configurationList.Count() != 0)
                    {
                        List<int> SelectedPkIDs = new List<int>();
                        List<DALDAVELTblPropertyDefinition> _selecteproplist = new List<DALDAVELTblPropertyDefinition>();
                        List<Variant> lstVariants = new List<Variant>();

                        // The base URL is stored through the cookie helper as well as in the
                        // model.
                        DALDAVELCookieHelper.Set("BaseUrl", _configurationList[0].BaseUrl);

                        list.BaseUrl = _configurationList[0].BaseUrl;
                        list.ClientID = _configurationList[0].ClientID;
                        list.ClientSecret = _configurationList[0].ClientSecret;
                        list.Password = _configurationList[0].Password;
                        list.UserName = _configurationList[0].UserName;
                        list.SelectedTranslationActionType = _configurationList[0].SelectedTranslationActionType;

                        if (selected != null)
                        {

                            foreach (var item in selected)
                            {

                                SelectedPkIDs.Add(item.PageBlockContentTypePKId);
                                // Reassigned on each pass, so after the loop it holds the pkID of
                                // every saved pick.
                                list.SelectedID = SelectedPkIDs.ToArray();

                                var _selectedProps = new DALDAVELTblPropertyDefinition
                                {
                                    pkID = item.PageBlockContentTypePKId,
                                    Name = item.PageBlockContentTypeName
                                };
                                _selecteproplist.Add(_selectedProps);

                                // Rebuilt on each pass from the picks seen so far: entries with no
                                // name are dropped, one is kept per pkID, and the result is sorted
                                // by name; after the last pass it covers every saved pick.
                                list.SelectedList = _selecteproplist.Where(x => x.Name != null).Select(s => s.pkID).GroupBy(grp => grp).Select(grp => _selecteproplist.Where(s => s.pkID == grp.Key).FirstOrDefault()).OrderBy(s => s.Name).ToList() ?? new List<DALDAVELTblPropertyDefinition>();

                                // Also overwritten each pass, so only the last selected name is
                                // excluded here; earlier ones were already removed by the filter
                                // above.
                                list.UnSelectedList = propList.Where(c => c.Name != item.PageBlockContentTypeName).Select(s => s.Name).GroupBy(grp => grp).Select(grp => propList.Where(s => s.Name == grp.Key).FirstOrDefault()).OrderBy(s => s.Name).ToList() ?? new List<DALDAVELTblPropertyDefinition>();
                            }


                        }

                        var languageList = new List<string>();
                        var SelectedLngList = new List<Language>();
                        if (languageMapData != null)
                        {
                            foreach (var item in languageMapData)
                            {

                                languageList.Add(item.DALDAVELLanguageCode);
                                // Reassigned on each pass; after the loop it holds every saved
                                // mapped code in repository order.
                                list.SelectedLanguageCode = languageList.ToArray();



                            }

                            // Preselects, for each enabled language, the mapped code saved under
                            // its site language ID, or null when none was saved.
                            foreach (var unselectedItm in list.UnSelectedMapDALDAVELLanguageList)
                            {

                                unselectedItm.SelectedLanguageCode = languageMapData
                            .Where(c => c.EpiLanguageCode == unselectedItm.EpiEnabledLanguageCode).Select(x => x.DALDAVELLanguageCode).FirstOrDefault();



                            }




                        }

                    }
                    else
                    {
                        // With no saved configuration, the unselected list is the deduplicated
                        // property list and the action type defaults to Publish.
                        if (propList != null)
                            list.UnSelectedList = propList.Select(s => s.Name).GroupBy(grp => grp).Select(grp => propList.Where(s => s.Name == grp.Key).FirstOrDefault()).OrderBy(s => s.Name).ToList() ?? new List<DALDAVELTblPropertyDefinition>();
                        list.SelectedTranslationActionType = "Publish";
                    }


                    //  Status message Success/Error message becasue of Redirecting page
                    if (statusMessage.Status != false)
                        ViewData["Success"] = statusMessage.Message;
                    else
                        ViewData["Error"] = statusMessage.Message;
                    return View(list);
                }
                return View(list);

            }
            catch (Exception ex)
            {
                // Writes the log prefix, message, inner message and stack trace as one string.
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message + ex.InnerException?.Message + ex.StackTrace);
                // Shows the exception message, or a generic text when it is empty, then renders
                // the model as far as it had been filled.
                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                return View(list);
            }
        }

        #endregion

        #region POST
        /// <summary>
        /// Receives the posted form as DALDAVELConfigurations; the repository is given the posted
        /// model along with the deduplicated property list.
        /// </summary>
        [HttpPost]
        public ActionResult Index(DALDAVELConfigurations _model)
        {
            try
            {
                // Whether a stored configuration exists decides between update and insert; only
                // the first row is used.
                var existingConfiguration = db.GetConfigurations().FirstOrDefault();
                List<DALDAVELTblPropertyDefinition> propList = db.GettblPropertiesDefinations();
                if (propList != null)
                {
                    // Same one-per-name deduplication as the GET, but saved picks are not removed,
                    // so the full list goes to the repository.
                    propList = propList.Select(s => s.Name).GroupBy(grp => grp).Select(grp => propList.Where(s => s.Name == grp.Key).FirstOrDefault()).OrderBy(s => s.Name).ToList();
                }

                // The language lists built below are only read when validation fails and the view
                // is rendered again.
                var Languagevalue = System.IO.File.ReadAllText(Server.MapPath("~/DALDAVEL/DALDAVELFiles/SDLLanguagesMapping.json"));

                var EnabledEPILanguageList = new List<string>();

                var mapDALDAVELLanguageList = new List<Language>();

                if (Languagevalue != null)
                {
                    var resultObject = JsonConvert.DeserializeObject<RWSSDLLanguageMapping>(Languagevalue);

                    var enabledLanguages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled(); // After Enabled in Admin
                    // Unlike the GET, this also checks that deserialization produced an object and
                    // that at least one language is enabled before building the lists.
                    if (resultObject != null && enabledLanguages != null && enabledLanguages.Count > 0)
                    {

                        foreach (var item in enabledLanguages)
                        {
                            EnabledEPILanguageList.Add(item.LanguageID);
                            var _match = resultObject.Languages.Where(x => x.LanguageCode == item.Culture.TwoLetterISOLanguageName).FirstOrDefault();

                            if (_match != null)
                            {
                                // A copy per site language, as on the GET, so two site languages
                                // with the same two-letter code keep their own IDs.
                                Language modelLng = new Language
                                { Name = _match.Name, LanguageCode = _match.LanguageCode, Variants = _match.Variants, EpiEnabledLanguageCode = item.LanguageID };
                                mapDALDAVELLanguageList.Add(modelLng);
                            }
                            else
                            {
                                var variants = new List<Variant>() { new Variant() { VariantCode = item.LanguageID, VariantName = item.Name } };
                                Language modelLng = new Language
                                { EpiEnabledLanguageCode = item.LanguageID, LanguageCode = item.Culture.TwoLetterISOLanguageName, Name = item.Name, Variants = variants };
                                mapDALDAVELLanguageList.Add(modelLng);
                            }
                        }
                    }
                }


                // A valid model is saved and the request redirects; an invalid one has its lists
                // rebuilt here and is rendered directly, so the posted values stay in the form.
                if (ModelState.IsValid)
                {
                    if (existingConfiguration != null)
                    {

                        // Copies the stored ID onto the posted model so that the update targets
                        // the existing record.
                        _model.ID = existingConfiguration.ID;
                        db.UpdateConfigurations(_model, propList);
                        // The token is requested after the update, so a failed request reports the
                        // helper's message while the new settings remain stored.
                        var _result = _daldavelApiHelper.GetAuthorizeToken();

                        if (!_result.Status)
                            return RedirectToAction("Index", new DALDAVELStatusMessage { Message = _result.Message, Status = _result.Status });

                        // The status travels as route values to the GET Index, which places
                        // Message into ViewData.
                        return RedirectToAction("Index", new DALDAVELStatusMessage { Message = "Configuration Details Updated Successfully!", Status = true });
                    }
                    else
                    {
                        // On a first save, the configuration is inserted and then checked with a
                        // token request in the same way.
                        db.SaveConfigurations(_model, propList);
                        var _result = _daldavelApiHelper.GetAuthorizeToken();

                        if (!_result.Status)
                            return RedirectToAction("Index", new DALDAVELStatusMessage { Message = _result.Message, Status = _result.Status });

                        return RedirectToAction("Index", new DALDAVELStatusMessage { Message = "Configuration Details Saved Successfully!", Status = true });
                    }
                }
                else
                {
                    List<DALDAVELTblPropertyDefinition> selectedPropList = new List<DALDAVELTblPropertyDefinition>();
                    // Selected items are reloaded from the repository rather than taken from the
                    // post.
                    var selected = db.GetConfigurationDetails();


                    if (selected != null && selected.Count != 0)
                    {
                        List<int> SelectedPkIDs = new List<int>();
                        foreach (var item in selected)
                        {
                            SelectedPkIDs.Add(item.PageBlockContentTypePKId);
                            // Reassigned on each pass; after the loop it holds every saved pkID.
                            _model.SelectedID = SelectedPkIDs.ToArray();

                            var _selectedProps = new DALDAVELTblPropertyDefinition
                            {
                                pkID = item.PageBlockContentTypePKId,
                                Name = item.PageBlockContentTypeName

                            };

                            selectedPropList.Add(_selectedProps);

                        }


                        _model.SelectedList = selectedPropList ?? new List<DALDAVELTblPropertyDefinition>();
                        // Unlike the GET, this unselected list still includes items that are also
                        // in the selected list.
                        _model.UnSelectedList = propList ?? new List<DALDAVELTblPropertyDefinition>();

                        _model.UnSelectedEPILanguageList = EnabledEPILanguageList;
                        _model.UnSelectedMapDALDAVELLanguageList = mapDALDAVELLanguageList;
                        return View("Index", _model);
                    }
                    else
                    {
                        // With no saved picks, the site language list is left empty and the action
                        // type is reset to Publish.
                        _model.UnSelectedEPILanguageList = new List<string>();
                        _model.UnSelectedMapDALDAVELLanguageList = mapDALDAVELLanguageList;
                        _model.SelectedList = selectedPropList ?? new List<DALDAVELTblPropertyDefinition>();
                        _model.UnSelectedList = propList ?? new List<DALDAVELTblPropertyDefinition>();
                        _model.SelectedTranslationActionType = "Publish";
                        return View("Index", _model);
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message + ex.InnerException?.Message + ex.StackTrace);

                ViewData["Error"] = string.IsNullOrEmpty(ex.Message) ? MessageConstants.CommonErrorMessage + "Please Contact with your System Administrator" : ex.Message;
                // Renders the Index view again with the posted model as it stood when the
                // exception occurred.
                return View("Index", _model);
            }
        }


        #endregion
    }
}
