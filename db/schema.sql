-- The databases, tables and stored procedures that SqlService calls (MariaDB).
CREATE DATABASE IF NOT EXISTS core;
CREATE DATABASE IF NOT EXISTS indesign;

CREATE TABLE IF NOT EXISTS core.Users (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    EmailId VARCHAR(255) NOT NULL UNIQUE,
    Password VARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS indesign.Catalogs (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(255) NOT NULL,
    UserId INT NOT NULL,
    XmlFileName VARCHAR(255) NOT NULL,
    IndesignFilePath VARCHAR(1024) NULL
);

-- -11: no account with that email; -21: wrong password; else the user's id.
CREATE OR REPLACE PROCEDURE core.Login(IN emailid VARCHAR(255), IN password VARCHAR(255), IN Provider VARCHAR(255), IN UserName VARCHAR(255))
    SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM core.Users u WHERE u.EmailId = emailid) THEN -11
        ELSE COALESCE((SELECT u.Id FROM core.Users u WHERE u.EmailId = emailid AND u.Password = password), -21) END AS Result;

-- Pending: no InDesign file made yet.
CREATE OR REPLACE PROCEDURE indesign.GetPendingCatalogs(IN userId INT)
    SELECT c.Id, c.Name, c.XmlFileName FROM indesign.Catalogs c WHERE c.UserId = userId AND c.IndesignFilePath IS NULL;

CREATE OR REPLACE PROCEDURE indesign.GetPendingCatalogXML(IN UserId INT)
    SELECT c.XmlFileName FROM indesign.Catalogs c WHERE c.UserId = UserId AND c.IndesignFilePath IS NULL;

CREATE OR REPLACE PROCEDURE indesign.GetCatalogXmlbyName(IN Name VARCHAR(255))
    SELECT c.Id, c.Name, c.XmlFileName FROM indesign.Catalogs c WHERE c.Name = Name;

CREATE OR REPLACE PROCEDURE indesign.GetCatalogXmlbyId(IN Id INT)
    SELECT c.Id, c.Name, c.XmlFileName FROM indesign.Catalogs c WHERE c.Id = Id;

CREATE OR REPLACE PROCEDURE indesign.UpdateIndesignFilePath(IN Id INT, IN FilePath VARCHAR(1024))
    UPDATE indesign.Catalogs c SET c.IndesignFilePath = FilePath WHERE c.Id = Id;
