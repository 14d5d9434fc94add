/*
 * Builds the admin-only menu entries for the module in the CMS shell. GetMenuItems reads the
 * stored configurations through the repository passed to the constructor. It then adds a top-level
 * item whose target depends on whether any configuration exists, followed by three child entries
 * for configuration, project creation and the project list. Each added item is shown only to users
 * with admin access, which is checked on every request through its IsAvailable callback.
 */
using EPiServer.Security;
using EPiServer.Shell;
using EPiServer.Shell.Navigation;
using DALDAVEL.HelperRepository;
using System.Collections.Generic;

namespace DALDAVEL.Core
{
    [MenuProvider]
    public class DALDAVELMenuProvider : IMenuProvider
    {
        private readonly DALDAVELRepository db;
        const string ModuleName = "EPiServer.DALDAVEL";
		const string GlobalMenuTitle = "DALDAVEL";
        const string GlobalMenuLogicalPath = "/global/DALDAVEL";

		const string ConfigurationTitle = "Configuration";
		const string ConfigurationPath = "global/DALDAVEL/DALDAVELConfiguration";

		const string ProjectsTitle = "Projects";
		const string ProjectsPath = "global/DALDAVEL/DALDAVELProjects";

		const string newProjectTitle = "Create Project";
        const string newProjectPath = "global/DALDAVEL/DALDAVELNewProjects";

        public DALDAVELMenuProvider(DALDAVELRepository configurationRepository)
        {
            this.db = configurationRepository;
        }
        public IEnumerable<MenuItem> GetMenuItems()
        {
            // A null result behaves like an empty list in the check below, because a null Count
            // compared with 0 gives false.
            var listConfiguration = db.GetConfigurations();
            var menuItems = new List<MenuItem>();

            var section = new SectionMenuItem(GlobalMenuTitle, GlobalMenuLogicalPath)
            {
                SortIndex = -975,
                IsAvailable = (request) =>
                {
                    return PrincipalInfo.HasAdminAccess;
                }
            };

            // With at least one saved configuration, the top item opens project creation; with
            // none, or a null list, it opens the configuration page so setup comes first.
            if (listConfiguration?.Count > 0)
            {
				menuItems.Add(new UrlMenuItem(GlobalMenuTitle, GlobalMenuLogicalPath, Paths.ToResource(ModuleName, "DALDAVELNewProjects"))
				{
					SortIndex = -975,
					IsAvailable = (request) =>
					{
						return PrincipalInfo.HasAdminAccess;
					}
				});
			}
			else
			{
				menuItems.Add(new UrlMenuItem(GlobalMenuTitle, GlobalMenuLogicalPath, Paths.ToResource(ModuleName, "DALDAVELConfiguration"))
				{
					SortIndex = -975,
					IsAvailable = (request) =>
					{
						return PrincipalInfo.HasAdminAccess;
					}
				});
			}
			// Child paths are prefixed with '/' so they sit under the global menu logical path.
			var rootChildrens = new List<MenuItem>();

			// SortIndex values -975, -974 and -973 order the children as configuration, create
			// project, then project list.
			rootChildrens.Add(new UrlMenuItem(ConfigurationTitle, "/" + ConfigurationPath, Paths.ToResource(ModuleName, "DALDAVELConfiguration"))
				{
					SortIndex = -975,
					IsAvailable=(request)=>
					{
						return PrincipalInfo.HasAdminAccess;
					}
				});

			rootChildrens.Add(new UrlMenuItem(newProjectTitle, "/" + newProjectPath, Paths.ToResource(ModuleName, "DALDAVELNewProjects"))
				{
					SortIndex = -974,
					IsAvailable = (request) =>
					{
						return PrincipalInfo.HasAdminAccess;
					}
				});

				rootChildrens.Add(new UrlMenuItem("Project List", "/" + ProjectsPath, Paths.ToResource(ModuleName, "DALDAVELProjects"))
				{
					SortIndex = -973,
					IsAvailable = (request) =>
					{
						return PrincipalInfo.HasAdminAccess;
					}
				});
				
			menuItems.AddRange(rootChildrens);

            return menuItems;
        }
    }
}
