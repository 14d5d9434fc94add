/*
 * An extension method copies the values of writable, language-specific properties from one content
 * item onto another item of the same runtime type and returns the target.
 */
using EPiServer.Core;
using System;

namespace DALDAVEL.Core
{
    public static class ContentExtensions
    {
        private static readonly EPiServer.Logging.ILogger _logger = EPiServer.Logging.LogManager.GetLogger();

        /// <summary>
        /// Returns targetContent unchanged when sourceContent is null, is of a different runtime
        /// type, or has no base type.
        /// </summary>
        public static IContent InitializeDefaultPropertyData(this IContent targetContent, IContent sourceContent)
        {
            if (sourceContent != null && sourceContent.GetType() == targetContent.GetType() && sourceContent.GetType().BaseType != null)
            {
                // Property names are read from the base type of the runtime type and then looked
                // up by name in each item's Property collection.
                var parentType = sourceContent.GetType().BaseType;
                foreach (var property in parentType.GetProperties())
                {
                    // Any exception for a single property is swallowed, so one failing property
                    // does not stop the rest from being copied.
                    try
                    {
                        if (property != null && targetContent.Property[property.Name] != null && targetContent.Property[property.Name].IsLanguageSpecific)
                        {
                            if (!targetContent.Property[property.Name].IsReadOnly)
                                targetContent.Property[property.Name].Value = sourceContent.Property[property.Name].Value;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return targetContent;
        }
    }
}
