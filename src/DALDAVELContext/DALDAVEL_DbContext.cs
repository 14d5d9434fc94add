/*
 * An Entity Framework context over the connection named EPiServerDB, with one DbSet each for
 * configurations, selected page and block properties, projects, project details and language
 * mappings.
 */
using DALDAVEL.Entity;
using System.Data.Entity;

namespace DALDAVEL.DALDAVELContext
{
    public class DALDAVEL_DbContext : DbContext
    {
        /// <summary>
        /// DbContext resolves the name EPiServerDB as a connection string name, or otherwise as a
        /// database name.
        /// </summary>
        public DALDAVEL_DbContext() : base("EPiServerDB")
        {
        }
        public virtual DbSet<DALDAVELConfigurations> Configurations { get; set; }
        public virtual DbSet<DALDAVELPageBlockPropertiesContentType> DALDAVELPageBlockPropertiesContentTypes { get; set; }
       
        public virtual DbSet<DALDAVELProject> DALDAVELProject { get; set; }
        public virtual DbSet<DALDAVELProjectDetails> DALDAVELProjectDetails { get; set; }

        public virtual DbSet<DALDAVELLanguageMappingConfiguration> DALDAVELLanguageMappingConfigurations { get; set; }



    }
}
