/*
 * Entity and form model for connection settings and translation choices, stored in the
 * DALDAVELConfigurations table. User name, password, client ID, client secret and base URL are
 * required when the form is validated. The property lists, language lists and action lists carry
 * the choices made on the form.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using DALDAVEL.Models;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.Mvc;
using System;

namespace DALDAVEL.Entity
{
    /// <summary>
    /// Bind Exclude stops MVC model binding from setting ID from posted form values.
    /// </summary>
    [Table("DALDAVELConfigurations")]
    [Bind(Exclude = "ID")]
    public class DALDAVELConfigurations
    {

        /// <summary>
        /// ModifiedDate is set to the current local time, formatted by the current culture, when an
        /// instance is created; a value assigned afterwards replaces it.
        /// </summary>
        public DALDAVELConfigurations()
        {
            ModifiedDate = DateTime.Now.ToString();
        }
        [Key]
        public int ID { get; set; }

        [Required(ErrorMessage = "User Name Required")]
        [Display(Name = "User Name")]
        public string UserName { get; set; }

        [Display(Name = "Password")]
        [Required(ErrorMessage = "Password Required")]
        public string Password { get; set; }

        [Display(Name = "Client ID")]
        [Required(ErrorMessage = "Client ID Required")]
        public string ClientID { get; set; }

        [Display(Name = "Client Secret")]
        [Required(ErrorMessage = "Client Secret Required")]
        public string ClientSecret { get; set; }

        [Display(Name = "Base URL")]
        [Required(ErrorMessage = "Base URL Required")]
        public string BaseUrl { get; set; }

        [Display(Name = "Modified Date")]
        public string ModifiedDate { get; set; }

			
		[Display(Name = "UnSelected Page/Block Properties")]
		public List<DALDAVELTblPropertyDefinition> UnSelectedList { get; set; }

        [Display(Name = "Selected Page/Block Properties")]
		public List<DALDAVELTblPropertyDefinition> SelectedList { get; set; }

		/// <summary>
		/// Required only checks that the array is present, so an empty array still passes.
		/// </summary>
		[Required(ErrorMessage = "Page/Block properties required")]
        public int[] SelectedID { get; set; }

        public List<string> UnSelectedEPILanguageList { get; set; }

        /// <summary>
        /// NotMapped keeps this list out of the table, so it lives only on the in-memory model.
        /// </summary>
        [Display(Name = "Language Map")]
        [NotMapped]
        public List<Language> UnSelectedMapDALDAVELLanguageList { get; set; }

        /// <summary>
        /// Defaults to the two actions Publish and Save; the chosen one is held in
        /// SelectedTranslationActionType.
        /// </summary>
        [Display(Name = "Translation Action Type")]
        [NotMapped]
        public string[] TranslationActionList { get; set; } = { "Publish", "Save" };
        public string[] SelectedLanguageCode { get; set; }

        public string SelectedTranslationActionType { get; set; }
    }
}
