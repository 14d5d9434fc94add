/*
 * A flat row of one project's name, dates, option, language and numeric status; unset dates hold
 * DateTime.MinValue.
 */
using System;

namespace DALDAVEL.API.Models
{
    public class GetProjectDetails
    {
        public string ProjectName { get; set; }
        public DateTime ProjectCreationDate { get; set; }
        public DateTime ProjectDelivered { get; set; }
        public string ProjectOption { get; set; }
        public DateTime ProjectDueDate { get; set; }
        public string Language { get; set; }
        public int Status { get; set; }
    }
}
