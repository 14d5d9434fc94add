/*
 * Entity that pairs a CMS language code with a DALDAVEL language code for one configuration.
 */
using DALDAVEL.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.Mvc;

namespace DALDAVEL.Entity
{
    public class DALDAVELLanguageMappingConfiguration : DALDAVELBase
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Foreign key to the configuration, tied to ConfigurationRef by the attribute below.
        /// </summary>
        public int ConfigurationRefId { get; set; }
        [ForeignKey ("ConfigurationRefId")]
        public DALDAVELConfigurations ConfigurationRef { get; set; }
        public string EpiLanguageCode { get; set; }
        public string DALDAVELLanguageCode { get; set; }
    }
}
