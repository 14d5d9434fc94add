/*
 * Describes a language by code, culture code, full name and short name.
 */
namespace DALDAVEL.Models
{
    public class LanguageProjectDetails
    {
        public string Code { get; set; }
        public string CultureCode { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    }
}
