/*
 * One file of a language pair in the project JSON, with its word-count breakdown, costs, status
 * and reviewer lists. Execute uses Id both to download the file and to name it locally, and it
 * maps TargetLanguage.CultureCode to a CMS language.
 */
using System;
using System.Collections.Generic;

namespace DALDAVEL.Models
{
    public class File
    {
        public string AnnotatedFileId { get; set; }
        public object AnnotatedFileStoredDate { get; set; }
        public DateTime? AuthorizedDate { get; set; }
        public bool CanBeCancelled { get; set; }
        public double Cost { get; set; }
        public List<CostBand> CostBands { get; set; }
        public string CostMatrixName { get; set; }
        public object Folder { get; set; }
        public int FuzzyWords { get; set; }
        public int HundredWords { get; set; }
        public int LockedWords { get; set; }
        /// <summary>
        /// Goes into the download address and becomes the local file name plus ".xml", which
        /// GetDownloadFilePath keeps inside the download folder.
        /// </summary>
        public string Id { get; set; }
        public string InContextPreviewStatus { get; set; }
        public string Language { get; set; }
        public string Name { get; set; }
        public int NewWords { get; set; }
        public int PerfectMatchWords { get; set; }
        public int RepeatedWords { get; set; }
        public List<object> PortalReviewers { get; set; }
        public List<object> PortalSignoffers { get; set; }
        public string SourceId { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// A null target language makes Execute skip the file after downloading it.
        /// </summary>
        public LanguageInfo TargetLanguage { get; set; }
        public double TMLeverage { get; set; }
        public double TMSavings { get; set; }
        public int TotalWords { get; set; }
    }
}
