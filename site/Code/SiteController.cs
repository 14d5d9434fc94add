// The example site's own pages: the shell page with the add-on menus, the scheduled-jobs page and a
// content page that shows every page and block in each language branch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using EPiServer;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.Scheduler;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Navigation;

namespace Site
{
    public class SiteController : Controller
    {
        /// <summary>
        /// Jobs now running, keyed by the job type's full name; being static, every request shares
        /// it, and TryAdd allows one run per type at a time.
        /// </summary>
        static readonly ConcurrentDictionary<string, ScheduledJobBase> Running = new ConcurrentDictionary<string, ScheduledJobBase>();
        /// <summary>
        /// The last Execute result or failure message per job type, kept until the application
        /// restarts.
        /// </summary>
        static readonly ConcurrentDictionary<string, string> LastResults = new ConcurrentDictionary<string, string>();

        static IEnumerable<Type> AddOnTypes() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } });

        /// <summary>The items of every [MenuProvider] that the user may see, in SortIndex order.</summary>
        public ActionResult Index()
        {
            var resolver = new ConstructorResolver();
            // Providers are built by ConstructorResolver, so one needing an abstract parameter
            // comes back null and GetMenuItems then throws. Items sort by path depth, then
            // SortIndex: a path with two slashes comes before one with three.
            var items = AddOnTypes().Where(t => t.IsDefined(typeof(MenuProviderAttribute), false))
                .SelectMany(t => ((IMenuProvider)resolver.GetService(t)).GetMenuItems())
                .Where(i => i.IsAvailable(Request.RequestContext)).OrderBy(i => i.Path.Count(c => c == '/')).ThenBy(i => i.SortIndex);
            return View(items.ToList());
        }

        public ActionResult Jobs()
        {
            var jobs = AddOnTypes().Where(t => t.IsDefined(typeof(ScheduledPlugInAttribute), false) && typeof(ScheduledJobBase).IsAssignableFrom(t));
            ViewBag.Running = Running;
            ViewBag.Results = LastResults;
            return View(jobs.ToList());
        }

        /// <summary>"Start manually": runs the job in the background, created as the scheduler does.</summary>
        [HttpPost]
        public ActionResult Start(string type)
        {
            var jobType = AddOnTypes().First(t => t.FullName == type && typeof(ScheduledJobBase).IsAssignableFrom(t));
            var job = (ScheduledJobBase)Activator.CreateInstance(jobType);
            // If that type is already running, the new instance is dropped and the running one
            // goes on.
            if (Running.TryAdd(type, job))
                Task.Run(() =>
                {
                    // The finally step frees the type so it can be started again, whether Execute
                    // returned or threw.
                    try { LastResults[type] = job.Execute(); }
                    catch (Exception ex) { LastResults[type] = "Failed: " + ex.Message; }
                    finally { Running.TryRemove(type, out _); }
                });
            return RedirectToAction("Jobs");
        }

        [HttpPost]
        public ActionResult Stop(string type)
        {
            // Does nothing when the job is not running or not stoppable; what Stop does is up to
            // the job class.
            if (Running.TryGetValue(type, out var job) && job.IsStoppable) job.Stop();
            return RedirectToAction("Jobs");
        }

        public ActionResult Content()
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var all = new List<IContent>();
            // Depth first, content-area items before child pages; the id check stops loops between
            // content that references each other.
            void Walk(ContentReference link)
            {
                var content = repository.Get<IContent>(link);
                if (all.Any(c => c.ContentLink.ID == link.ID)) return;
                all.Add(content);
                foreach (var area in content.Property.Select(p => p.Value).OfType<ContentArea>())
                    foreach (var item in area.FilteredItems) Walk(item.ContentLink);
                // Blocks are not children here, so the teaser (id 3) under the root is reached
                // only through the start page's area; the sample content gives ids 1, 2, 4, 3, 5
                // when children come in id order.
                foreach (var child in repository.GetChildren<PageData>(link)) Walk(child.ContentLink);
            }
            Walk(new ContentReference(1));
            return View(all.Select(c => repository.GetLanguageBranches<IContent>(c.ContentLink).Cast<ContentData>().ToList()).ToList());
        }
    }
}
