/*
 * Holds ProjectStatusEnum, the set of project states, nested in an otherwise empty class. All is
 * -1, which keeps it apart from the real states counted from 0. Three members carry Description
 * and EnumMember attributes with a spaced name.
 */
using System.ComponentModel;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.Serialization;
using System.Web;

namespace DALDAVEL
{
    public class DALDAVELEnumConfig

    {
        /// <summary>
        /// Daldavel configuration
        /// </summary>
        public DALDAVELEnumConfig()
        {
            
        }

        /// <summary>
        /// Project status enum
        /// </summary>
        public enum ProjectStatusEnum
        {
            All = -1,
            /// <summary>
            /// Preparing is 0 and each later member is one higher, so New ends at 12.
            /// </summary>
            Preparing,
            ForApproval,
            /// <summary>
            /// Description supplies display text and EnumMember the string that serializers
            /// honoring it write and read, here 'In Progress' instead of 'InProgress'.
            /// </summary>
            [Description("In Progress")]
            [EnumMember(Value = "In Progress")]
            InProgress,
            [Description("For Download")]
            [EnumMember(Value = "For Download")]
            ForDownload,
            Completed,
            [Description("Partial Download")]
            [EnumMember(Value = "Partial Download")]
            PartialDownload,
            InReview,
            Reviewed,
            InSignoff,
            Signedoff,
            ForVendorSelection,
            Cancelled,
            New
        }
    }
}
