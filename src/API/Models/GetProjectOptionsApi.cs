/*
 * Shapes for a set of project options: ProjectOptionsRootObject wraps a list of ProjectOptions
 * with a message, and each ProjectOptions nests file types, language pairs and metadata field
 * definitions. No class has behavior, and every array or list stays null until assigned. Source
 * and Target have the same four string properties but are separate types, so a value of one cannot
 * be given where the other is expected without copying its fields.
 */
using System.Collections.Generic;

namespace DALDAVEL.API.Models
{
    public class ProjectOptionsRootObject
    {
        public List<ProjectOptions> ProjectOptions { get; set; }
        public string Message { get; set; }
    }

    public class ProjectOptions
    {
        public bool AllowWildcardExtensions { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Typed object[], so its elements keep whatever runtime type they were given; nothing here
        /// limits them to dates.
        /// </summary>
        public object[] DisabledDates { get; set; }
        public int DueDateMinimum { get; set; }
        public int DueDateOffset { get; set; }
        public Filetype[] FileTypes { get; set; }
        public bool AllowOnlyOnlineAccessToProject { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Each pair joins one Source and one Target; a missing side is simply null.
        /// </summary>
        public Languagepair[] LanguagePairs { get; set; }
        public ProjectOptionsMetadata[] Metadata { get; set; }
        public string Name { get; set; }
        public bool SupportsDueDate { get; set; }
        public bool SupportsProjectTemplate { get; set; }
        public bool SupportsJobDescription { get; set; }
        public bool SupportsJobName { get; set; }
        public bool SupportsReferenceFiles { get; set; }
        public object[] TmSequences { get; set; }
        public bool HideInCreateJobPage { get; set; }
    }

    public class Filetype
    {
        public string Name { get; set; }
        public string[] Extensions { get; set; }
    }

    public class Languagepair
    {
        public Source Source { get; set; }
        public Target Target { get; set; }
    }

    public class Source
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public class Target
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public class ProjectOptionsMetadata
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Language is object while the neighbouring text fields are strings, so readers must check
        /// its runtime type before use.
        /// </summary>
        public object Language { get; set; }
        public string DefaultValue { get; set; }
        public string Watermark { get; set; }
        public bool IsRequired { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Type and Control are bare ints; no enum in these models gives their values names.
        /// </summary>
        public int Type { get; set; }
        public int Control { get; set; }
        public int TotalOptionsCount { get; set; }
        /// <summary>
        /// MinOptionLength, MaxOptionLength and MaximumLength are only stored; nothing here checks
        /// them against each other or against Options.
        /// </summary>
        public int MinOptionLength { get; set; }
        public int MaxOptionLength { get; set; }
        public string[] Options { get; set; }
        public int MaximumLength { get; set; }
    }
}
