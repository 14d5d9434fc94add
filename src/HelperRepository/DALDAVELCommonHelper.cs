/*
 * Finds which properties of one piece of Episerver content are marked for translation by matching
 * their names against the rows of the stored property configuration. It also adds an extension
 * that turns a null sequence into an empty one. The content loader is resolved once for the class.
 * The configuration is read through a new repository on each call, so changes to it apply at once.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using DALDAVEL.Constants;
using DALDAVEL.Entity;
using DALDAVEL.DALDAVELContext;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALDAVEL.HelperRepository
{
    /// <summary>
    /// Static helper; each read gets its own repository and DbContext.
    /// </summary>
    public static class DALDAVELCommonHelper
    {
        private static readonly ILogger _logger = LogManager.GetLogger();
        /// <summary>
        /// Resolved when the class is first touched, so the service locator must already provide
        /// IContentLoader by then; one instance then serves every call.
        /// </summary>
        private static IContentLoader _contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
        /// <summary>
        /// A new repository and context on each use: a context is not thread-safe, and a shared one
        /// would keep what it has tracked.
        /// </summary>
        private static DALDAVELRepository db => new DALDAVELRepository(new DALDAVEL_DbContext());
        /// <summary>
        /// Returns null, logged, when anything fails. Matching uses Name only, exact and
        /// case-sensitive: content with PageName, MainBody and Teaser checked against configured
        /// names Teaser and MainBody yields MainBody then Teaser, in the content's own order.
        /// </summary>
        public static List<EPiServer.Core.PropertyData> GetTranslatableProperties(int ID)
        {
            try
            {
                var contentLink = new ContentReference(ID);
                var allProperties = _contentLoader.Get<EPiServer.Core.IContent>(contentLink).Property.ToList();
                List<propertydata> configurationproperties = new List<propertydata>();

                // GetConfigurationDetails returns null on a database error; the foreach then
                // throws, and the catch returns null.
                var configuredProperties = db.GetConfigurationDetails();
                foreach (var val in configuredProperties)
                {
                    propertydata property = new propertydata
                    {
                        MyPropertyID = val.PageBlockContentTypePKId,
                        MyPropertyName = val.PageBlockContentTypeName
                    };
                    configurationproperties.Add(property);
                }

                if (allProperties != null)
                {
                    // A name configured twice still yields the property once, because each content
                    // property is tested once with Any.
                    var filterTranslatableProperties = allProperties.Where(x => configurationproperties.Any(y => y.MyPropertyName == x.Name));
                    return filterTranslatableProperties.ToList();
                }
                else
                {
                    _logger.Error(MessageConstants.TranslatorNameInLog + " : NullReference Erorr");
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
                return null;
            }
        }

        public static IEnumerable<T> OrEmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }
    }
}
