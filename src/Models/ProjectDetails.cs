/*
 * One project as returned by the remote projects endpoint, which Execute deserializes with
 * JsonConvert. Most members are counts, costs, dates and option names; Execute reads only Id,
 * LanguagePairDetails and SourceLangauge. Non-nullable int, double and bool members make
 * deserialization fail if the JSON carries null for them, while the DateTime? and object members
 * accept null.
 */
using System;
using System.Collections.Generic;

namespace DALDAVEL.Models
{
    public class ProjectDetails 
    {
        public List<CostBand> CostBands { get; set; }
        public Currency Currency { get; set; }
        public string Duration { get; set; }
        public bool InContextPreviewAvailable { get; set; }
        public string JobOptionsId { get; set; }
        public string JobOptionsName { get; set; }
        /// <summary>
        /// Execute reads the target files from here; a null list leaves the project open.
        /// </summary>
        public List<LanguagePairDetail> LanguagePairDetails { get; set; }
        public string Organization { get; set; }
        public object ProjectContact { get; set; }
        public string ProviderJobId { get; set; }
        public int SourceFiles { get; set; }
        public int SourceWords { get; set; }
        public DateTime? AuthorizedDate { get; set; }
        public bool CanBeCancelled { get; set; }
        public bool HasApprovalStep { get; set; }
        public bool AllowOnlyOnlineAccessToProject { get; set; }
        public double Cost { get; set; }
        public List<CostDetail> CostDetails { get; set; }
        public string CreatedByUserId { get; set; }
        public string CreatedByUserName { get; set; }
        public DateTime? CreatedDate { get; set; }
        public CurrencyInfo CurrencyInfo { get; set; }
        public DateTime? DeliveredDate { get; set; }
        public DateTime? DeliveryEstimate { get; set; }
        public string Description { get; set; }
        public DateTime? DueDate { get; set; }
        public object DurationHours { get; set; }
        public int FuzzyWords { get; set; }
        public bool HasReference { get; set; }
        public bool HasReferenceFiles { get; set; }
        public bool HasMultipleBatches { get; set; }
        public int HundredWords { get; set; }
        /// <summary>
        /// Passed as text in every download request for this project's files.
        /// </summary>
        public string Id { get; set; }
        public List<Metadata> Metadata { get; set; }
        public int Languages { get; set; }
        public string Name { get; set; }
        public int NewWords { get; set; }
        public int PerfectMatchWords { get; set; }
        public int PercentComplete { get; set; }
        public object ProjectGroupGuid { get; set; }
        public object ProjectGroupId { get; set; }
        public object ProjectGroupName { get; set; }
        public string ProjectOptionsId { get; set; }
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
        /// Its CultureCode is mapped to the source language passed to TranslateAndSavePage; the
        /// deserializer fills it only from a JSON member with this same spelling, apart from case.
        /// </summary>
        public LanguageInfo SourceLangauge { get; set; }
        public int WordCount { get; set; }
        public int Status { get; set; }
        public List<LanguageInfo> TargetLanguages { get; set; }
        public double TMSavings { get; set; }
    }
}
