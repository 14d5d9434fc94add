/*
 * Data types for language mapping and for status results. The configuration save copies
 * EpiEnabledLanguageCode and SelectedLanguageCode from each Language into a stored mapping row.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALDAVEL.Models
{
    public class RWSSDLLanguageMapping
    {
        public List<Language> Languages { get; set; }
    }
    public class Language
    {
        [Key]
        public string LanguageCode { get; set; }
        public string EpiEnabledLanguageCode { get; set; }
        public string Name { get; set; }
        public List<Variant> Variants { get; set; }
        /// <summary>
        /// Validation fails when SelectedLanguageCode is null, empty or only white space, since
        /// Required allows no empty strings by default.
        /// </summary>
        [Required(ErrorMessage = "Language Map required")]
        public string SelectedLanguageCode { get; set; }
    }

    public class Variant
    {
        [Key]
        public string VariantCode { get; set; }
        public string VariantName { get; set; }
    }

    public class LanguageInfo
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }

    /// <summary>
    /// GetAuthorizeToken fills this with the token and true, with error text and false, or leaves
    /// it false with a null Message.
    /// </summary>
    public class DALDAVELStatusMessage
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
}
