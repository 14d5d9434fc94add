/*
 * View-model types for listing translation projects. A project row can nest rows of the same type
 * in DetailList. A wrapper list carries a status filter that starts at All, and a further type
 * holds a list of project details with a message.
 */
using DALDAVEL.Entity;
using System;
using System.Collections.Generic;

namespace DALDAVEL.Models
{
    public class DALDAVELProjectDetailListModel
    {
        public DALDAVELProjectDetailListModel()
        {
            // Starts DetailList empty so new rows can take child rows without a null check.
            DetailList = new List<DALDAVELProjectDetailListModel>();
        }

        public string ProjectName { get; set; }
        public DateTime ProjectCreationDate { get; set; }
        public DateTime ProjectDelivered { get; set; }
        public string ProjectOption { get; set; }
        public DateTime ProjectDueDate { get; set; }
        public string Language { get; set; }
        public int Status { get; set; }
        public List<DALDAVELProjectDetailListModel> DetailList { get; set; }
    }

    public class ProjectDetailList
    {
        public List<DALDAVELProjectDetailListModel> DetailList { get; set; }
        public DALDAVELEnumConfig.ProjectStatusEnum StatusList { get; set; } = DALDAVELEnumConfig.ProjectStatusEnum.All;
    }

    public class DALDAVELProjectDetails
    {
        public List<ProjectDetails> Root { get; set; }
        public string Message { get; set; }
    }
}
