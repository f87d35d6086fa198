-- Runs on the server connection: creates the local database when it is absent.
IF DB_ID(N'dorrino.local') IS NULL
    CREATE DATABASE [dorrino.local]
