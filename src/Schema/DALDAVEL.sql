-- DALDAVEL add-on schema for MariaDB: the tables DALDAVEL_DbContext maps (names and columns as EF6
-- expects them) and the procedure DALDAVELGetTblPropertyDefinition. Safe to load more than once.
-- Load into the CMS database: mariadb DBNAME < DALDAVEL.sql

CREATE TABLE IF NOT EXISTS DALDAVELConfigurations (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  UserName LONGTEXT NOT NULL,
  Password LONGTEXT NOT NULL,
  ClientID LONGTEXT NOT NULL,
  ClientSecret LONGTEXT NOT NULL,
  BaseUrl LONGTEXT NOT NULL,
  ModifiedDate LONGTEXT NULL,
  SelectedTranslationActionType LONGTEXT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- DALDAVELConfigurations.SelectedList / UnSelectedList (List<DALDAVELTblPropertyDefinition>, not
-- [NotMapped]) make EF map DALDAVELTblPropertyDefinition to this table, with one hidden FK column
-- per list: DALDAVELConfigurations_ID (SelectedList), DALDAVELConfigurations_ID1 (UnSelectedList).
CREATE TABLE IF NOT EXISTS DALDAVELTblPropertyDefinitions (
  pkID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name LONGTEXT NULL,
  DALDAVELConfigurations_ID INT NULL,
  DALDAVELConfigurations_ID1 INT NULL,
  KEY IX_DALDAVELConfigurations_ID (DALDAVELConfigurations_ID),
  KEY IX_DALDAVELConfigurations_ID1 (DALDAVELConfigurations_ID1),
  FOREIGN KEY (DALDAVELConfigurations_ID) REFERENCES DALDAVELConfigurations (ID),
  FOREIGN KEY (DALDAVELConfigurations_ID1) REFERENCES DALDAVELConfigurations (ID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- Columns of DALDAVELBase come last: CreatedDate, ModifiedDate, IsActive.
CREATE TABLE IF NOT EXISTS DALDAVELLanguageMappingConfigurations (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ConfigurationRefId INT NOT NULL,
  EpiLanguageCode LONGTEXT NULL,
  DALDAVELLanguageCode LONGTEXT NULL,
  CreatedDate DATETIME(3) NOT NULL,
  ModifiedDate DATETIME(3) NOT NULL,
  IsActive TINYINT(1) NOT NULL,
  KEY IX_ConfigurationRefId (ConfigurationRefId),
  FOREIGN KEY (ConfigurationRefId) REFERENCES DALDAVELConfigurations (ID) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS DALDAVELPageBlockPropertiesContentTypes (
  PageBlockContentTypeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PageBlockContentTypePKId INT NOT NULL,
  PageBlockContentTypeName LONGTEXT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS DALDAVELProject (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectName VARCHAR(50) NOT NULL,
  ProjectDescription VARCHAR(250) NOT NULL,
  SelectedProjectOptionId LONGTEXT NOT NULL,
  TargetPages LONGTEXT NOT NULL,
  DueDate DATETIME(3) NOT NULL,
  SourceLanguageCode LONGTEXT NULL,
  TargetLanguageCode LONGTEXT NULL,
  ProjectStatus INT NOT NULL,
  ProjectCreationResult INT NOT NULL,
  ProjectCreationId LONGTEXT NULL,
  ProjectCreationExpectExtendedPreparationTime TINYINT(1) NOT NULL,
  ProjectCreationIsUsersFirstProject TINYINT(1) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS DALDAVELProjectDetails (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectRefId INT NOT NULL,
  TargetPages INT NOT NULL,
  KEY IX_ProjectRefId (ProjectRefId),
  FOREIGN KEY (ProjectRefId) REFERENCES DALDAVELProject (ID) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- One row per CMS property definition: its pkID and the Name of its property type.
DROP PROCEDURE IF EXISTS DALDAVELGetTblPropertyDefinition;
DELIMITER //
CREATE PROCEDURE DALDAVELGetTblPropertyDefinition()
BEGIN
  SELECT d.pkID, t.Name
  FROM tblPropertyDefinition d
  JOIN tblPropertyDefinitionType t ON t.pkID = d.fkPropertyDefinitionTypeID
  ORDER BY d.pkID;
END //
DELIMITER ;
