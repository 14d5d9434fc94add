/*
 * Data shapes for one project's full details: ProjectDetailsRoot carries counts, costs, dates and
 * options, and nests per-language details that in turn hold per-file records with their own cost
 * bands. The classes hold values only and do no computing, so totals such as WordCount are not
 * derived from the nested counts here. Several types repeat one shape under different names
 * (Currency and Currencyinfo; Language, Targetlanguage and Sourcelangauge), yet none converts to
 * another.
 */
using System;

namespace DALDAVEL.API.Models
{
    public class ProjectDetailsRoot
    {
        /// <summary>
        /// Uses Costband, whose per-word costs are object, while each File uses Costband1 with
        /// float costs, so the two arrays cannot be mixed.
        /// </summary>
        public Costband[] CostBands { get; set; }
        public Currency Currency { get; set; }
        /// <summary>
        /// Duration is a string and DurationHours an object; nothing here parses or relates them.
        /// </summary>
        public string Duration { get; set; }
        public bool InContextPreviewAvailable { get; set; }
        public string JobOptionsId { get; set; }
        public string JobOptionsName { get; set; }
        public Languagepairdetail[] LanguagePairDetails { get; set; }
        public string Organization { get; set; }
        public object ProjectContact { get; set; }
        public string ProviderJobId { get; set; }
        public int SourceFiles { get; set; }
        public int SourceWords { get; set; }
        /// <summary>
        /// AuthorizedDate is nullable, so "not set" is null; the non-nullable dates below read as
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime? AuthorizedDate { get; set; }
        public bool CanBeCancelled { get; set; }
        public bool HasApprovalStep { get; set; }
        public bool AllowOnlyOnlineAccessToProject { get; set; }
        /// <summary>
        /// Cost and the other amounts are float, so decimal values such as 0.1 are held only
        /// approximately and sums can drift in their last digits.
        /// </summary>
        public float Cost { get; set; }
        public Costdetail[] CostDetails { get; set; }
        public string CreatedByUserId { get; set; }
        public string CreatedByUserName { get; set; }
        public DateTime CreatedDate { get; set; }
        public Currencyinfo CurrencyInfo { get; set; }
        public DateTime DeliveredDate { get; set; }
        public DateTime DeliveryEstimate { get; set; }
        public string Description { get; set; }
        public DateTime DueDate { get; set; }
        /// <summary>
        /// Typed object, so its value is whatever runtime type was assigned, with no numeric
        /// conversion.
        /// </summary>
        public object DurationHours { get; set; }
        public int FuzzyWords { get; set; }
        public bool HasReference { get; set; }
        public bool HasReferenceFiles { get; set; }
        public bool HasMultipleBatches { get; set; }
        public int HundredWords { get; set; }
        public string Id { get; set; }
        public Metadata[] Metadata { get; set; }
        public int Languages { get; set; }
        public string Name { get; set; }
        public int NewWords { get; set; }
        public int PerfectMatchWords { get; set; }
        public int PercentComplete { get; set; }
        public object ProjectGroupGuid { get; set; }
        public object ProjectGroupId { get; set; }
        public object ProjectGroupName { get; set; }
        public string ProjectOptionsId { get; set; }
        /// <summary>
        /// ProjectOptionName and ProjectOptionsName are separate properties; setting one leaves the
        /// other unchanged.
        /// </summary>
        public string ProjectOptionName { get; set; }
        public string ProjectOptionsName { get; set; }
        public string ProviderProjectId { get; set; }
        public string ProjectOptionsLocalizedName { get; set; }
        public int ProjectType { get; set; }
        public int RepeatedWords { get; set; }
        public int LockedWords { get; set; }
        public string ScopeOptionId { get; set; }
        public string ScopeOptionName { get; set; }
        public int StartedBatches { get; set; }
        /// <summary>
        /// The property and its type keep the spelling Sourcelangauge, so anything that matches
        /// names exactly must use that spelling.
        /// </summary>
        public Sourcelangauge SourceLangauge { get; set; }
        public int WordCount { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// TargetLanguages is a single object, not an array, so code that loops over it must cast
        /// first.
        /// </summary>
        public object TargetLanguages { get; set; }
        public float TMSavings { get; set; }
    }

    public class Currency
    {
        public string Code { get; set; }
        public string Symbol { get; set; }
    }

    public class Currencyinfo
    {
        public string Code { get; set; }
        public string Symbol { get; set; }
    }

    public class Sourcelangauge
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    public class Costband
    {
        public int BandId { get; set; }
        public int WordCount { get; set; }
        public object RepeatedCostPerWord { get; set; }
        public object WordCost { get; set; }
        public int MinValue { get; set; }
    }

    public class Languagepairdetail
    {
        /// <summary>
        /// Inside this namespace File resolves to this class, so code that also imports System.IO
        /// must qualify System.IO.File to reach the file API.
        /// </summary>
        public File[] Files { get; set; }
        public int FuzzyWords { get; set; }
        public int HundredWords { get; set; }
        public Language Language { get; set; }
        public int NewWords { get; set; }
        public int PercentComplete { get; set; }
        public int PerfectMatchWords { get; set; }
        public int RepeatedWords { get; set; }
        public int LockedWords { get; set; }
        public float TMLeverage { get; set; }
        public float TMSavings { get; set; }
        public float TotalCost { get; set; }
        public int TotalWords { get; set; }
    }

    public class Language
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    /// <summary>
    /// One record per file and target language: its Language is a string while TargetLanguage holds
    /// the full four-part language entry.
    /// </summary>
    public class File
    {
        public string AnnotatedFileId { get; set; }
        /// <summary>
        /// Typed object even though AuthorizedDate below is a nullable DateTime, so the two dates
        /// are read differently.
        /// </summary>
        public object AnnotatedFileStoredDate { get; set; }
        public DateTime? AuthorizedDate { get; set; }
        public bool CanBeCancelled { get; set; }
        public float Cost { get; set; }
        public Costband1[] CostBands { get; set; }
        public string CostMatrixName { get; set; }
        public object Folder { get; set; }
        public int FuzzyWords { get; set; }
        public int HundredWords { get; set; }
        public int LockedWords { get; set; }
        public string Id { get; set; }
        public string InContextPreviewStatus { get; set; }
        public string Language { get; set; }
        public string Name { get; set; }
        public int NewWords { get; set; }
        public int PerfectMatchWords { get; set; }
        public int RepeatedWords { get; set; }
        public object[] PortalReviewers { get; set; }
        public object[] PortalSignoffers { get; set; }
        public string SourceId { get; set; }
        public int Status { get; set; }
        public Targetlanguage TargetLanguage { get; set; }
        public float TMLeverage { get; set; }
        public float TMSavings { get; set; }
        public int TotalWords { get; set; }
    }

    public class Targetlanguage
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    /// <summary>
    /// Same members as Costband but with float per-word costs instead of object.
    /// </summary>
    public class Costband1
    {
        public int BandId { get; set; }
        public int WordCount { get; set; }
        public float RepeatedCostPerWord { get; set; }
        public float WordCost { get; set; }
        public int MinValue { get; set; }
    }

    public class Costdetail
    {
        public string Comment { get; set; }
        public bool IsPromoDisc { get; set; }
        public object Language { get; set; }
        public string Name { get; set; }
        public float Value { get; set; }
        public object Description { get; set; }
        public object CostBandDetails { get; set; }
    }

    public class Metadata
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public object Language { get; set; }
        /// <summary>
        /// DefaultValue and Options are object here, whereas ProjectOptionsMetadata uses string and
        /// string[], so values cannot be copied between the two without conversion.
        /// </summary>
        public object DefaultValue { get; set; }
        public string Watermark { get; set; }
        public bool IsRequired { get; set; }
        public bool IsReadOnly { get; set; }
        public int Type { get; set; }
        public int Control { get; set; }
        public int TotalOptionsCount { get; set; }
        public int MinOptionLength { get; set; }
        public int MaxOptionLength { get; set; }
        public object[] Options { get; set; }
        public int MaximumLength { get; set; }
    }
}
