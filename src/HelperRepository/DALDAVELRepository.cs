/*
 * Entity Framework data access over one DALDAVEL_DbContext supplied by the caller. It reads the
 * configuration, property definition, language mapping and project tables. It writes the
 * configuration with its selected property rows and language mappings, stores a project with
 * detail rows, and updates project status. The read methods log and return null on failure. The
 * save and update methods log and rethrow, while UpdateProjectStatus only logs. Most writes call
 * SaveChanges several times, so outside SaveProjectDetails a failure part way leaves the earlier
 * rows saved.
 */
using EPiServer.Logging;
using DALDAVEL.Constants;
using DALDAVEL.Entity;
using DALDAVEL.Models;
using DALDAVEL.DALDAVELContext;
using System;
using System.Data.Entity;
using System.Linq;

namespace DALDAVEL.HelperRepository
{
    public class DALDAVELRepository
    {
        /// <summary>
        /// Every method works on this one context, so entities tracked by one call stay tracked for
        /// later calls on the same repository instance.
        /// </summary>
        private readonly DALDAVEL_DbContext dbContext;
        private static readonly ILogger _logger = LogManager.GetLogger();
        public DALDAVELRepository(DALDAVEL_DbContext configurationDbContext)
        {
            this.dbContext = configurationDbContext;
        }
        public System.Collections.Generic.List<DALDAVELConfigurations> GetConfigurations()
        {
            try
            {
                return dbContext.Configurations.ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }

        }
        /// <summary>
        /// Runs the stored procedure through raw SQL, mapping result columns by name onto pkID and
        /// Name. The connection is closed once the rows are read; when the query throws, that close
        /// is skipped and null is returned.
        /// </summary>
        public System.Collections.Generic.List<DALDAVELTblPropertyDefinition> GettblPropertiesDefinations()
        {
            try
            {
                var defination = dbContext.Database.SqlQuery<DALDAVELTblPropertyDefinition>("exec DALDAVELGetTblPropertyDefinition").ToList();
                dbContext.Database.Connection.Close();
                return defination;
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }

        }
        /// <summary>
        /// These rows are what GetTranslatableProperties in the common helper matches against, by
        /// PageBlockContentTypeName.
        /// </summary>
        public System.Collections.Generic.List<DALDAVELPageBlockPropertiesContentType> GetConfigurationDetails()
        {
            try
            {
                return dbContext.DALDAVELPageBlockPropertiesContentTypes.ToList(); ;
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Returns the mapping rows of every configuration, not only one, like
        /// GetDALDAVELLanguageMappings.
        /// </summary>
        public System.Collections.Generic.List<DALDAVELLanguageMappingConfiguration> GetConfigurationLanguageMap()
        {
            try
            {
                return dbContext.DALDAVELLanguageMappingConfigurations.ToList(); ;
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Adds the configuration and saves it first, so model.ID, used below as
        /// ConfigurationRefId, refers to the stored row. A null SelectedID makes the foreach throw
        /// after that row is already saved; the catch logs and rethrows.
        /// </summary>
        public void SaveConfigurations(DALDAVELConfigurations model, System.Collections.Generic.List<DALDAVELTblPropertyDefinition> tblPropertyDefinitions)
        {
            try
            {
                dbContext.Entry(model).State = EntityState.Added;
                dbContext.SaveChanges();
                // One property row per selected ID, each saved on its own, with its name looked up
                // by pkID in the passed definitions. For example, SelectedID 12 and 40 with a
                // definition only for 12 named MainBody gives rows (12, MainBody) and (40, null).
                foreach (int data in model.SelectedID)
                {
                    DALDAVELPageBlockPropertiesContentType properties = new DALDAVELPageBlockPropertiesContentType
                    {
                        PageBlockContentTypePKId = data,
                        PageBlockContentTypeName = tblPropertyDefinitions.Where(x => x.pkID == data).Select(s => s.Name).FirstOrDefault()
                    };
                    dbContext.DALDAVELPageBlockPropertiesContentTypes.Add(properties);
                    dbContext.SaveChanges();
                }
                // Throws if UnSelectedMapDALDAVELLanguageList is null; the catch logs and rethrows
                // it, and rows already saved stay.
                if (model.UnSelectedMapDALDAVELLanguageList.Count > 0)
                {
                    foreach (var LanguageMap in model.UnSelectedMapDALDAVELLanguageList)
                    {
                        // Pairs the content language code with the selected language code, active,
                        // with both dates set to the server's local time.
                        var LanguageMappings = new DALDAVELLanguageMappingConfiguration()
                        {
                            ConfigurationRefId = model.ID,
                            EpiLanguageCode = LanguageMap.EpiEnabledLanguageCode,
                            DALDAVELLanguageCode = LanguageMap.SelectedLanguageCode,
                            IsActive = true,
                            ModifiedDate = DateTime.Now,
                            CreatedDate = DateTime.Now
                        };
                        dbContext.DALDAVELLanguageMappingConfigurations.Add(LanguageMappings);
                        dbContext.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Saves a project and its detail rows in one transaction; any failure rolls back
        /// everything and is rethrown.
        /// </summary>
        public void SaveProjectDetails(Entity.DALDAVELProjectDetails model, DALDAVELProject _model)
        {
            // Every SaveChanges below runs inside this transaction, so none of their rows are kept
            // unless Commit is reached.
            var Transaction = dbContext.Database.BeginTransaction();
            try
            {
                // Copies the chosen source and target languages into the stored code columns and
                // copies the remote project-creation result onto the project before it is added.
                _model.SourceLanguageCode = _model.SelectedSourceLanguageId;
                _model.TargetLanguageCode = _model.SelectedLanguagesID;
                _model.ProjectCreationResult = model.Result;
                _model.ProjectCreationId = model.ProjectId;
                _model.ProjectCreationExpectExtendedPreparationTime = model.ExpectExtendedPreparationTime;
                _model.ProjectCreationIsUsersFirstProject = model.IsUsersFirstProject;
                dbContext.Entry(_model).State = EntityState.Added;
                dbContext.DALDAVELProject.Add(_model);
                // Links the detail object to the new project so the detail rows point at it when
                // saved.
                model.ProjectRef = _model;
                // Reuses the one detail object for every target page: each pass sets TargetPages
                // to that page's id, marks it Added again and saves. A null TargetPagesList throws
                // and rolls everything back.
                foreach (var itemsNode in _model.TargetPagesList)
                {
                    model.TargetPages = itemsNode.id;
                    dbContext.Entry(model).State = EntityState.Added;
                    dbContext.DALDAVELProjectDetails.Add(model);
                    dbContext.SaveChanges();
                }
                // With an empty TargetPagesList no save ran in the loop, so this is where the
                // project alone is written.
                dbContext.SaveChanges();
                Transaction.Commit();
            }
            catch (Exception)
            {
                // Rolled back, then rethrown so the caller does not report the project as saved.
                Transaction.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Overwrites the first configuration row with the model's values; ID and CreatedDate are
        /// not copied. It then replaces the property rows and that configuration's language
        /// mappings. The first SaveChanges stores the settings, the removals and the new property
        /// rows together.
        /// </summary>
        public void UpdateConfigurations(DALDAVELConfigurations model, System.Collections.Generic.List<DALDAVELTblPropertyDefinition> tblPropertyDefinitions)
        {
            try
            {
                // First throws on an empty table, so the null check below never sees null; the
                // catch logs and rethrows it.
                var result = dbContext.Configurations.First();
                if (result != null)
                {
                    result.ModifiedDate = model.ModifiedDate;
                    result.Password = model.Password;
                    result.SelectedID = model.SelectedID;
                    result.UserName = model.UserName;
                    result.BaseUrl = model.BaseUrl;
                    result.ClientID = model.ClientID;
                    result.ClientSecret = model.ClientSecret;
                    result.SelectedTranslationActionType = model.SelectedTranslationActionType;
                    dbContext.Entry(result).State = EntityState.Modified;
                    // Removes every row of the property table, not only those of one
                    // configuration, before the new selection is added.
                    var existingData = dbContext.DALDAVELPageBlockPropertiesContentTypes.ToList();
                    System.Collections.Generic.HashSet<DALDAVELPageBlockPropertiesContentType> properties = new System.Collections.Generic.HashSet<DALDAVELPageBlockPropertiesContentType>();
                    dbContext.DALDAVELPageBlockPropertiesContentTypes.RemoveRange(existingData);
                    // With SelectedID null no property rows are added, and SaveChanges refuses the
                    // update because SelectedID is required; the caller gets that error.
                    if (model.SelectedID != null)
                    {
                        foreach (int data in model.SelectedID)
                        {
                            DALDAVELPageBlockPropertiesContentType DALDAVELPro = new DALDAVELPageBlockPropertiesContentType
                            {
                                PageBlockContentTypePKId = data,
                                PageBlockContentTypeName = tblPropertyDefinitions.Where(x => x.pkID == data).Select(s => s.Name).FirstOrDefault()
                            };
                            properties.Add(DALDAVELPro);
                        }
                    }
                    dbContext.DALDAVELPageBlockPropertiesContentTypes.AddRange(properties);
                    dbContext.SaveChanges();

                    // Old mappings are found by the stored row's ID, while new ones below take
                    // model.ID. The caller's model must carry that same ID for the new mappings to
                    // belong to this configuration.
                    var LanguageMaps = dbContext.DALDAVELLanguageMappingConfigurations.Where(x => x.ConfigurationRefId == result.ID).ToList();
                    foreach (var map in LanguageMaps)
                    {
                        dbContext.DALDAVELLanguageMappingConfigurations.Remove(map);
                    }
                    // A null list throws here after the settings and property rows are already
                    // saved. With an empty list, the removals are written by the final
                    // SaveChanges.
                    if (model.UnSelectedMapDALDAVELLanguageList.Count > 0)
                    {
                        foreach (var LanguageMap in model.UnSelectedMapDALDAVELLanguageList)
                        {
                            var LanguageMappings = new DALDAVELLanguageMappingConfiguration()
                            {
                                ConfigurationRefId = model.ID,
                                EpiLanguageCode = LanguageMap.EpiEnabledLanguageCode,
                                DALDAVELLanguageCode = LanguageMap.SelectedLanguageCode,
                                IsActive = true,
                                ModifiedDate = DateTime.Now,
                                CreatedDate = DateTime.Now
                            };
                            dbContext.DALDAVELLanguageMappingConfigurations.Add(LanguageMappings);
                            dbContext.SaveChanges();
                        }
                    }
                    dbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                throw;
            }
        }
        public System.Collections.Generic.List<DALDAVELProject> GetProjectDetails()
        {
            try
            {
              return dbContext.DALDAVELProject.ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }
        }

        public System.Collections.Generic.List<DALDAVELLanguageMappingConfiguration> GetDALDAVELLanguageMappings()
        {
            try
            {
                return dbContext.DALDAVELLanguageMappingConfigurations.ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Loads every detail row, then filters by ProjectRefId in memory. Returns an empty list
        /// when the project has none.
        /// </summary>
        public System.Collections.Generic.List<Entity.DALDAVELProjectDetails> GetProjectDetailsList(int projectid)
        {
            try
            {
                return dbContext.DALDAVELProjectDetails.ToList().Where(x => x.ProjectRefId == projectid).ToList();
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Sets the status on every project with this creation ID that is not already Completed;
        /// Completed ones keep their status. Each project is saved on its own, so a failure part
        /// way leaves earlier ones updated, and the error is only logged, never reported to the
        /// caller.
        /// </summary>
        public void UpdateProjectStatus(int projectstatus, string projid)
        {         
            try
            {
                var projects = dbContext.DALDAVELProject.Where(x => x.ProjectCreationId == projid && x.ProjectStatus != (int)DALDAVELEnumConfig.ProjectStatusEnum.Completed).ToList();
                if (projects != null)
                {
                    foreach (var project in projects)
                    {
                        project.ProjectStatus = projectstatus;
                        project.SelectedSourceLanguageId = project.SourceLanguageCode;
                        project.SelectedLanguagesID = project.TargetLanguageCode;
                        dbContext.DALDAVELProject.Attach(project);
                        // Marks ProjectStatus as changed so the save writes it even though the
                        // entity is attached again.
                        dbContext.Entry(project).Property(e => e.ProjectStatus).IsModified = true;
                        dbContext.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ex.Message);
            }
        }
    }
}
