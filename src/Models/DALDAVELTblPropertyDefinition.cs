using System.ComponentModel.DataAnnotations;

namespace DALDAVEL.Models
{
    /// <summary>
    /// Maps rows of the stored procedure DALDAVELGetTblPropertyDefinition; pkID keys the selected
    /// property IDs.
    /// </summary>
    public class DALDAVELTblPropertyDefinition
    {
        [Key]
        public int pkID { get; set; }
        public string Name { get; set; }
    }
}
