-- Stand-in for the CMS's own property-definition tables (only the columns the add-on reads),
-- filled for the sample site's content types. Safe to load more than once.
-- Content type IDs (fkContentTypeID): 1 StartPage, 2 StandardPage, 3 TeaserBlock.

CREATE TABLE IF NOT EXISTS tblPropertyDefinitionType (
  pkID INT NOT NULL PRIMARY KEY,
  Name VARCHAR(255) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tblPropertyDefinition (
  pkID INT NOT NULL PRIMARY KEY,
  fkContentTypeID INT NOT NULL,
  fkPropertyDefinitionTypeID INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  FOREIGN KEY (fkPropertyDefinitionTypeID) REFERENCES tblPropertyDefinitionType (pkID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT IGNORE INTO tblPropertyDefinitionType (pkID, Name) VALUES
  (1, 'Boolean'),
  (2, 'Number'),
  (3, 'PageReference'),
  (4, 'String'),
  (5, 'XhtmlString'),
  (6, 'ContentArea'),
  (7, 'StringList');

-- Several definitions share a type on purpose (the add-on collapses them by type name).
INSERT IGNORE INTO tblPropertyDefinition (pkID, fkContentTypeID, fkPropertyDefinitionTypeID, Name) VALUES
  (1, 1, 4, 'Heading'),
  (2, 1, 5, 'MainBody'),
  (3, 1, 7, 'Tags'),
  (4, 1, 6, 'MainContentArea'),
  (5, 2, 4, 'Heading'),
  (6, 2, 5, 'MainBody'),
  (7, 3, 4, 'TeaserHeading'),
  (8, 3, 4, 'TeaserText');
