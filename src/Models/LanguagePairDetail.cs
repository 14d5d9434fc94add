/*
 * One target language of a project, with its files, word counts, progress and cost. Execute
 * downloads and applies each entry of Files in order.
 */
using System.Collections.Generic;

namespace DALDAVEL.Models
{
    public class LanguagePairDetail
    {
        public List< File> Files { get; set; }
        public int FuzzyWords { get; set; }
        public int HundredWords { get; set; }
        public LanguageInfo Language { get; set; }
        public int NewWords { get; set; }
        public int PercentComplete { get; set; }
        public int PerfectMatchWords { get; set; }
        public int RepeatedWords { get; set; }
        public int LockedWords { get; set; }
        public double TMLeverage { get; set; }
        public double TMSavings { get; set; }
        public double TotalCost { get; set; }
        public int TotalWords { get; set; }
    }
}
