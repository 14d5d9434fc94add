/*
 * Plain data type describing one uploaded file: its ID, name and name hash, word count, whether it
 * is translatable or for reference, and flags about archive contents and upload completion.
 */
namespace DALDAVEL.Models
{
    public class DALDAVELProjectUploadFileRoot
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public bool IsTranslatable { get; set; }
        public bool IsReference { get; set; }
        public string FileNameHash { get; set; }
        /// <summary>
        /// Typed object, so it accepts a value of any shape.
        /// </summary>
        public object ArchiveFileNameHashes { get; set; }
        public bool UnsupportedFilesInArchive { get; set; }
        public bool ArchiveIsPasswordProtected { get; set; }
        public bool ArchiveIsUnsupported { get; set; }
        public bool UnsupportedAreReference { get; set; }
        public bool HasUnsupportedPathLength { get; set; }
        public object ProviderName { get; set; }
        public int WordCount { get; set; }
        public bool UploadComplete { get; set; }
        public bool AllowAllFileExtensions { get; set; }
    }
}
