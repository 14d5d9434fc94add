// Stand-in for the CMS's content API (EPiServer.Core): content objects, references, properties and
// content areas, held in memory. Only what DALDAVEL and the example site call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Castle.DynamicProxy;

namespace EPiServer.DataAnnotations
{
    /// <summary>Marks a model property whose value differs per language branch.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CultureSpecificAttribute : Attribute { }
}

namespace EPiServer.Core
{
    public class ContentNotFoundException : Exception
    {
        public ContentNotFoundException(ContentReference link) : base("Content with id " + link?.ID + " was not found") { }
    }

    public class ContentReference
    {
        public ContentReference(int id) { ID = id; }
        public int ID { get; }
        public bool IsReadOnly { get; internal set; }
        public static bool IsNullOrEmpty(ContentReference link) => link == null || link.ID == 0;
        public override bool Equals(object obj) => obj is ContentReference other && other.ID == ID;
        public override int GetHashCode() => ID;
        public override string ToString() => ID.ToString();
    }

    public class PageReference : ContentReference
    {
        public PageReference(int id) : base(id) { }
    }

    public interface IContentData
    {
        PropertyDataCollection Property { get; }
    }

    public interface IContent : IContentData
    {
        string Name { get; set; }
        ContentReference ContentLink { get; set; }
        ContentReference ParentLink { get; set; }
    }

    public interface ILocale
    {
        CultureInfo Language { get; }
    }

    public enum VersionStatus { CheckedOut, Published }

    /// <summary>
    /// Base of pages and blocks. Loaded instances are read-only; CreateWritableClone gives an editable copy.
    /// The model's own virtual properties read and write the Property collection (see ContentFactory).
    /// </summary>
    public abstract class ContentData : IContent, ILocale
    {
        string name;
        public PropertyDataCollection Property { get; } = new PropertyDataCollection();
        public string Name { get => name; set { ThrowIfReadOnly(); name = value; } }
        /// <summary>
        /// Only Name checks IsReadOnly in this stub; ContentLink, ParentLink, Language and Status
        /// can still be set on read-only content, whereas the CMS throws NotSupportedException for
        /// changes to read-only content.
        /// </summary>
        public ContentReference ContentLink { get; set; } = new ContentReference(0);
        public ContentReference ParentLink { get; set; }
        public CultureInfo Language { get; set; }
        public VersionStatus Status { get; set; }
        public bool IsReadOnly { get; private set; }

        public void MakeReadOnly()
        {
            IsReadOnly = true;
            ContentLink.IsReadOnly = true;
            foreach (var p in Property) p.IsReadOnly = true;
        }

        void ThrowIfReadOnly()
        {
            if (IsReadOnly) throw new NotSupportedException("The content is read-only; use CreateWritableClone");
        }

        internal T Clone<T>() where T : ContentData
        {
            var clone = (T)ContentFactory.Create(this.GetOriginalType());
            clone.name = name;
            clone.ContentLink = new ContentReference(ContentLink.ID);
            clone.ParentLink = ParentLink;
            clone.Language = Language;
            clone.Status = Status;
            foreach (var p in Property) clone.Property[p.Name].Value = p.Value;
            return clone;
        }
    }

    public class PageData : ContentData
    {
        public string PageTypeName => this.GetOriginalType().Name;
        public PageData CreateWritableClone() => Clone<PageData>();
    }

    public class BlockData : ContentData
    {
        public BlockData CreateWritableClone() => Clone<BlockData>();
    }

    public class ContentAreaItem
    {
        public ContentReference ContentLink { get; set; }
    }

    public class ContentArea
    {
        public IList<ContentAreaItem> Items { get; } = new List<ContentAreaItem>();
        /// <summary>
        /// Returns every item in this stub, unlike the CMS, which leaves out items the current user
        /// may not read or that are not published.
        /// </summary>
        public IEnumerable<ContentAreaItem> FilteredItems => Items;
    }

    public class XhtmlString
    {
        readonly string html;
        public XhtmlString(string html) { this.html = html; }
        public override string ToString() => html;
    }

    public abstract class PropertyData
    {
        object value;
        public string Name { get; set; }
        public bool IsLanguageSpecific { get; set; }
        public bool IsReadOnly { get; internal set; }
        public abstract Type PropertyValueType { get; }
        public object Value
        {
            get => value;
            set
            {
                if (IsReadOnly) throw new NotSupportedException("Property " + Name + " is read-only");
                this.value = value;
            }
        }
    }

    public class PropertyString : PropertyData { public override Type PropertyValueType => typeof(string); }
    public class PropertyXhtmlString : PropertyData { public override Type PropertyValueType => typeof(XhtmlString); }
    public class PropertyStringList : PropertyData { public override Type PropertyValueType => typeof(IList<string>); }
    public class PropertyContentArea : PropertyData { public override Type PropertyValueType => typeof(ContentArea); }
    public class PropertyContentReference : PropertyData { public override Type PropertyValueType => typeof(ContentReference); }
    public class PropertyContentReferenceList : PropertyData { public override Type PropertyValueType => typeof(IList<ContentReference>); }
    public class PropertyBoolean : PropertyData { public override Type PropertyValueType => typeof(bool); }
    public class PropertyNumber : PropertyData { public override Type PropertyValueType => typeof(int); }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        readonly List<PropertyData> items = new List<PropertyData>();
        public PropertyData this[string name] => items.FirstOrDefault(p => p.Name == name);
        public bool Contains(string name) => this[name] != null;
        public void Add(PropertyData property) => items.Add(property);
        public IEnumerator<PropertyData> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// Makes content objects as the CMS does: runtime subclasses of the model class whose virtual
    /// properties are backed by the Property collection.
    /// </summary>
    public static class ContentFactory
    {
        static readonly ProxyGenerator Generator = new ProxyGenerator();
        static readonly Dictionary<Type, Type> PropertyTypes = new Dictionary<Type, Type>
        {
            { typeof(string), typeof(PropertyString) }, { typeof(XhtmlString), typeof(PropertyXhtmlString) },
            { typeof(IList<string>), typeof(PropertyStringList) }, { typeof(ContentArea), typeof(PropertyContentArea) },
            { typeof(ContentReference), typeof(PropertyContentReference) }, { typeof(PageReference), typeof(PropertyContentReference) },
            { typeof(IList<ContentReference>), typeof(PropertyContentReferenceList) },
            { typeof(bool), typeof(PropertyBoolean) }, { typeof(int), typeof(PropertyNumber) },
        };

        public static ContentData Create(Type modelType)
        {
            var content = (ContentData)Generator.CreateClassProxy(modelType, new PropertyInterceptor());
            foreach (var info in modelType.GetProperties().Where(p => p.DeclaringType != typeof(ContentData) && p.GetGetMethod()?.IsVirtual == true))
            {
                if (!PropertyTypes.TryGetValue(info.PropertyType, out var propertyType)) continue;
                var property = (PropertyData)Activator.CreateInstance(propertyType);
                property.Name = info.Name;
                property.IsLanguageSpecific = info.IsDefined(typeof(DataAnnotations.CultureSpecificAttribute), true);
                content.Property.Add(property);
            }
            return content;
        }

        class PropertyInterceptor : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                var method = invocation.Method.Name;
                var property = method.Length > 4 ? ((IContentData)invocation.Proxy).Property[method.Substring(4)] : null;
                if (property == null || !(method.StartsWith("get_") || method.StartsWith("set_"))) { invocation.Proceed(); return; }
                if (method.StartsWith("set_")) property.Value = invocation.Arguments[0];
                else invocation.ReturnValue = property.Value ?? (invocation.Method.ReturnType.IsValueType ? Activator.CreateInstance(invocation.Method.ReturnType) : null);
            }
        }
    }
}

namespace EPiServer
{
    using EPiServer.Core;

    public static class TypeExtensions
    {
        /// <summary>The model class of a content object (the type its runtime subclass derives from).</summary>
        public static Type GetOriginalType(this object instance) =>
            instance is IProxyTargetAccessor ? instance.GetType().BaseType : instance.GetType();

        /// <summary>The language ID of the content's branch, e.g. "fr".</summary>
        public static string LanguageBranch(this IContent content) => (content as ILocale)?.Language?.Name;
    }
}
