/*
 * Plain data classes for a new project with no behavior of their own: a CreateProject carries
 * name, description, due date, source language and options id, plus a list of CreateFile entries,
 * each a file id with its targets, and a list of MetaData id and value pairs.
 */
using System;
using System.Collections.Generic;

namespace DALDAVEL.API.Models
{
    // Root Project Model
    public class CreateProject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime DueDate { get; set; }    
        public string SrcLang { get; set; }
        public string ProjectOptionsId { get; set; }
        /// <summary>
        /// Both lists start null, since nothing here creates them, so they must be assigned before
        /// items are added.
        /// </summary>
        public List<CreateFile> Files { get; set; }
        public List<MetaData> MetaData { get; set; }
    }

    // Project File model 
    public class CreateFile
    {
        public string fileId { get; set; }
        public string[] targets { get; set; }
    }

    // project metadata
    public class MetaData
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }

    public class FileUpload
    {
        public string fileName { get; set; }
        public string mimeType { get; set; }
        public string file { get; set; }
    }
}
