/*
 * Entity for the DALDAVELProjectDetails table that links one project, through ProjectRefId, to one
 * target page ID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.Mvc;

namespace DALDAVEL.Entity
{
    [Table("DALDAVELProjectDetails")]
    public class DALDAVELProjectDetails
    {
        [Key]
        public int Id { get; set; }
        public int ProjectRefId { get; set; }
        [ForeignKey("ProjectRefId")]
        public DALDAVELProject ProjectRef { get; set; }
        public int TargetPages { get; set; }
        /// <summary>
        /// Result, ProjectId and the two flags are NotMapped, so they are never saved and hold
        /// values only in memory.
        /// </summary>
        [NotMapped]
        public int Result { get; set; }
        [NotMapped]
        public String ProjectId { get; set; }
        [NotMapped]
        public bool ExpectExtendedPreparationTime {get;set;}
        [NotMapped]
        public bool IsUsersFirstProject { get; set; }
    }
}
