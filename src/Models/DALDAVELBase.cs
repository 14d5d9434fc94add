/*
 * Carries creation and modification timestamps and an active flag as plain settable properties.
 */
using System;

namespace DALDAVEL.Models
{
    public class DALDAVELBase
    {
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool IsActive { get; set; }
    }
}
