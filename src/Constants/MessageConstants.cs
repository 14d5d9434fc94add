/*
 * Fixed strings for a job name, a name used in logs, and status and error messages about fetching
 * and creating projects and checking configuration; because they are const, their values are
 * compiled into any assembly that references them.
 */
namespace DALDAVEL.Constants
{
    public static class MessageConstants
    {
        /// <summary>
        /// Name that identifies the translation job, separate from TranslatorNameInLog below.
        /// </summary>
        public const string DALDAVELTranslationJobName = "DALDAVELTranslatorJob";
        public const string NoProjectForTranslationMessage = "No project is ready for translation";
        public const string AllProjectFetchedMessage = "All projects fetched successfully";
        public const string ErrorProjectFetchMessage = "There is some error while fetching Projects.";
        public const string JobStopped = "Stop of job was called.";
        public const string ProjectCreateMessage = "Project Created Successfully!";
        public const string WrongConfigurationDetails = "Configuration details are invalid !! ";
        public const string ErrorSearchedProjectNotFound = "No Project Found !! ";
        public const string TranslatorNameInLog = "DALDAVELTranslator";
        public const string CommonErrorMessage = "Something went wrong!!  ";

    }
}
