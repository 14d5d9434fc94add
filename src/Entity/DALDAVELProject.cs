/*
 * Entity classes and view models for translation projects. DALDAVELProject maps to its table but
 * also carries NotMapped lists that fill form dropdowns, the page tree and language pickers, next
 * to the IDs chosen from them. DALDAVELProjectModel repeats the stored fields without the picker
 * lists. The small classes shape languages, tree nodes and content-type rows.
 * DALDAVELPageBlockPropertiesContentType defines equality by name and key, so hash-based sets and
 * Distinct treat matching rows as one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.Mvc;
using DALDAVEL.Core;
using DALDAVEL.Entity;
using DALDAVEL.HelperRepository;

namespace DALDAVEL.Entity
{
    [Table("DALDAVELProject")]
    public class DALDAVELProject
    {
        /// <summary>
        /// These lists start empty so a view can bind to them without null checks;
        /// SelectedTargetPages and TargetPagesList are not set here and stay null until assigned.
        /// </summary>
        public DALDAVELProject()
        {
            ProjectOption = new List<SelectListItem>();
            SourceLanguage = new List<SelectListItem>();
            UnSelectedLanguages = new List<Languages>();
            SelectedLanguages = new List<Languages>();
        }
        [Key]
        public int ID { get; set; }

        /// <summary>
        /// Allows only ASCII letters, digits, '@' and spaces, up to 50 characters; an empty name
        /// matches this pattern but fails Required.
        /// </summary>
        [RegularExpression("^[a-zA-Z0-9@ ]*$", ErrorMessage = "Special Characters are not allowed.")]
        [Required(ErrorMessage = "Project Name Required")]
        [Display(Name = "Project Name")]
        [StringLength(50, ErrorMessage = "Name length can't be more than 50.")]
        public string ProjectName { get; set; }

        [Required(ErrorMessage = "Project Description Required")]
        [Display(Name = "Project Description")]
        [StringLength(250, ErrorMessage = "project Description length can't be more than 250.")]
        public string ProjectDescription { get; set; }

        [Required(ErrorMessage = "Project Options Required")]
        [Display(Name = "Project Options")]
        [NotMapped]
        public List<SelectListItem> ProjectOption { get; set; }

        /// <summary>
        /// Unlike ProjectOption, this chosen ID is mapped and stored with the project.
        /// </summary>
        [Required(ErrorMessage = "Project Options Required")]
        public string SelectedProjectOptionId { get; set; }

        [Required(ErrorMessage = "Source Language Required")]
        [Display(Name = "Source Language")]
        [NotMapped]
        public List<SelectListItem> SourceLanguage { get; set; }
        /// <summary>
        /// The chosen source language ID is validated on post but not stored; SourceLanguageCode is
        /// the stored column.
        /// </summary>
        [NotMapped]
        [Required(ErrorMessage = "Source Language Required")]
        public string SelectedSourceLanguageId { get; set; }

        /// <summary>
        /// Stored as a single string, while the NotMapped SelectedTargetPages and TargetPagesList
        /// hold page selection only in memory.
        /// </summary>
        [Required(ErrorMessage = "Target Pages Required")]
        [Display(Name = "Target Pages")]
        public String TargetPages { get; set; }
        [NotMapped]
        public List<String> SelectedTargetPages { get; set; }

        [NotMapped]
        public List<TreeViewNode> TargetPagesList { get; set; }
        [Required(ErrorMessage = "Due Date Required")]
        [Display(Name = "Due Date")]
        public DateTime DueDate { get; set; }

        /// <summary>
        /// The constructor gives this list an empty instance, which is not null, so Required is
        /// met; the chosen languages arrive in SelectedLanguagesID.
        /// </summary>
        [Required(ErrorMessage = "Target Languages Required")]
        [Display(Name = "Target Languages")]
        [NotMapped]
        public List<Languages> UnSelectedLanguages { get; set; }
        [NotMapped]
        public List<Languages> SelectedLanguages { get; set; }
        [NotMapped]
        [Required(ErrorMessage = "Target Languages Required")]
        public string SelectedLanguagesID { get; set; }

		
		public string SourceLanguageCode { get; set; }
		public string TargetLanguageCode { get; set; }
        public int ProjectStatus { get; set; }

        public int ProjectCreationResult { get; set; }
        public String ProjectCreationId { get; set; }
        public bool ProjectCreationExpectExtendedPreparationTime { get; set; }
        public bool ProjectCreationIsUsersFirstProject { get; set; }
    }

    /// <summary>
    /// Carries the same project fields as DALDAVELProject, but has no key, no picker lists, and no
    /// pattern or length limits on its text fields.
    /// </summary>
    public class DALDAVELProjectModel
    {
        [Required(ErrorMessage = "Project Name Required")]
        [Display(Name = "Project Name")]
        public string ProjectName { get; set; }

        [Required(ErrorMessage = "Project Description Required")]
        [Display(Name = "Project Description")]
        public string ProjectDescription { get; set; }


        [Required(ErrorMessage = "Target Pages Required")]
        [Display(Name = "Target Pages")]
        public String TargetPages { get; set; }

        [Required(ErrorMessage = "Due Date Required")]
        [Display(Name = "Due Date")]
        public DateTime DueDate { get; set; }
		
		public string SourceLanguageCode { get; set; }
		public string TargetLanguageCode { get; set; }
        public int ProjectStatus { get; set; }
        public int ProjectCreationResult { get; set; }
        public String ProjectCreationId { get; set; }
        public bool ProjectCreationExpectExtendedPreparationTime { get; set; }
        public bool ProjectCreationIsUsersFirstProject { get; set; }
    }

    /// <summary>
    /// Key makes pageblockID the entity key if this type is mapped.
    /// </summary>
    public class SelectedContentItem
    {
        [Key]
        public int pageblockID { get; set; }
        public String TargetLanguage { get; set; }

    }

    public class Languages
    {
        public string LanguageID { get; set; }
        public string LanguageName { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>
    /// Lower-case member names keep their spelling under default JSON serialisation; parent is
    /// nullable so a root node can have none.
    /// </summary>
    public class TreeViewNode
    {
        public int id { get; set; }
        public int? parent { get; set; }
        public string text { get; set; }
        public bool isChecked { get; set; }
    }

    public class propertydata
    {
        public Int32 MyPropertyID {get; set;}
        public string MyPropertyName {get; set;}
    }

    [Table("DALDAVELPageBlockPropertiesContentTypes")]
    public class DALDAVELPageBlockPropertiesContentType
    {
        [Key]
        public int PageBlockContentTypeId { get; set; }
        public int PageBlockContentTypePKId { get; set; }
        public string PageBlockContentTypeName { get; set; }

        /// <summary>
        /// Two rows are equal when PageBlockContentTypeName matches exactly, case-sensitive, and
        /// PageBlockContentTypePKId is the same; PageBlockContentTypeId is ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = (DALDAVELPageBlockPropertiesContentType)obj;
            return this.PageBlockContentTypeName.Equals(other.PageBlockContentTypeName) && this.PageBlockContentTypePKId == other.PageBlockContentTypePKId;
        }

        /// <summary>
        /// Hashes only PageBlockContentTypePKId, which equal rows always share; rows with the same
        /// key but different names fall in the same bucket and are separated by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return this.PageBlockContentTypePKId;
        }
    }

}
