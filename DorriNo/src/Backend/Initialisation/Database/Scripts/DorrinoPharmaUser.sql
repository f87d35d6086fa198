-- Runs on the server connection after the login of DatabaseConnectionString (User ID DorrinoPharmaUser) is created: makes it the owner of the local database.
USE [dorrino.local]
GO
IF NOT EXISTS (SELECT 1 FROM sys.database_principals WHERE name = N'DorrinoPharmaUser')
    CREATE USER [DorrinoPharmaUser] FOR LOGIN [DorrinoPharmaUser]
GO
EXEC sp_addrolemember N'db_owner', N'DorrinoPharmaUser'
