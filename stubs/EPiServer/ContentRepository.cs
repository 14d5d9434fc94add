// Stand-in for the CMS's content repository: content with language branches, kept in memory.
// Loaded content is read-only, as in the CMS; Save stores a copy of a writable instance.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer.DataAccess
{
    public enum SaveAction { Default, Publish }
}

namespace EPiServer.Security
{
    public enum AccessLevel { NoAccess = 0, Read = 1, Edit = 2, Publish = 16, Administer = 64 }
}

namespace EPiServer
{
    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContentData;
        T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
    }

    public interface IContentRepository : IContentLoader
    {
        T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContentData;
        IEnumerable<T> GetLanguageBranches<T>(ContentReference contentLink) where T : IContentData;
        T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
    }

    /// <summary>Root page id 1 (SysRoot) and recycle bin id 2 (SysRecycleBin) exist from the start.</summary>
    public class InMemoryContentRepository : IContentRepository
    {
        class Node
        {
            public Type ModelType;
            public string MasterLanguage;
            public readonly Dictionary<string, ContentData> Branches = new Dictionary<string, ContentData>(StringComparer.OrdinalIgnoreCase);
        }

        readonly Dictionary<int, Node> nodes = new Dictionary<int, Node>();
        readonly object sync = new object();

        public InMemoryContentRepository(CultureInfo masterLanguage)
        {
            foreach (var type in new[] { typeof(SysRoot), typeof(SysRecycleBin) })
            {
                var page = (ContentData)ContentFactory.Create(type);
                page.Name = type.Name;
                page.Language = masterLanguage;
                page.ParentLink = nodes.Count == 0 ? null : new ContentReference(1);
                Save(page, SaveAction.Publish, AccessLevel.NoAccess);
            }
        }

        Node Find(ContentReference link)
        {
            if (link != null && nodes.TryGetValue(link.ID, out var node)) return node;
            throw new ContentNotFoundException(link);
        }

        static T Cast<T>(ContentData content) => content is T typed ? typed : throw new InvalidCastException(content.GetOriginalType().Name + " is not " + typeof(T).Name);

        /// <summary>
        /// Returns the master-language branch in this stub, unlike the CMS, which loads the branch
        /// of the current content language.
        /// </summary>
        public T Get<T>(ContentReference contentLink) where T : IContentData
        {
            lock (sync) { var node = Find(contentLink); return Cast<T>(node.Branches[node.MasterLanguage]); }
        }

        /// <summary>The branch in that language, else the master language branch.</summary>
        public T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData
        {
            lock (sync)
            {
                var node = Find(contentLink);
                return Cast<T>(node.Branches.TryGetValue(language.Name, out var branch) ? branch : node.Branches[node.MasterLanguage]);
            }
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData
        {
            lock (sync)
                return nodes.Values.Select(n => n.Branches[n.MasterLanguage])
                    .Where(c => c.ParentLink != null && c.ParentLink.ID == contentLink.ID).OfType<T>().ToList();
        }

        public IEnumerable<T> GetLanguageBranches<T>(ContentReference contentLink) where T : IContentData
        {
            lock (sync) return Find(contentLink).Branches.Values.OfType<T>().ToList();
        }

        public T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContentData
        {
            var content = ContentFactory.Create(typeof(T));
            content.ParentLink = parentLink;
            content.Language = language;
            return Cast<T>(content);
        }

        /// <summary>A new, writable branch; language-neutral values come from the master branch.</summary>
        public T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData
        {
            lock (sync)
            {
                var node = Find(contentLink);
                var master = node.Branches[node.MasterLanguage];
                var branch = ContentFactory.Create(node.ModelType);
                branch.ContentLink = new ContentReference(contentLink.ID);
                branch.ParentLink = master.ParentLink;
                branch.Language = language;
                branch.Name = master.Name;
                foreach (var p in master.Property.Where(p => !p.IsLanguageSpecific)) branch.Property[p.Name].Value = p.Value;
                return Cast<T>(branch);
            }
        }

        /// <summary>Stores a read-only copy as the branch of the content's language: published, or saved as a draft.</summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            // The access argument is ignored in this stub; the CMS checks the current user's
            // rights against it, with NoAccess meaning no check.
            var data = (ContentData)content;
            lock (sync)
            {
                if (data.ContentLink == null || data.ContentLink.ID == 0)
                {
                    data.ContentLink = new ContentReference(nodes.Count == 0 ? 1 : nodes.Keys.Max() + 1);
                    nodes[data.ContentLink.ID] = new Node { ModelType = data.GetOriginalType(), MasterLanguage = data.Language.Name };
                }
                var node = Find(data.ContentLink);
                var copy = data.Clone<ContentData>();
                copy.Status = action == SaveAction.Publish ? VersionStatus.Published : VersionStatus.CheckedOut;
                copy.MakeReadOnly();
                node.Branches[data.Language.Name] = copy;
                return new ContentReference(data.ContentLink.ID);
            }
        }
    }

    public class SysRoot : PageData { }
    public class SysRecycleBin : PageData { }
}
