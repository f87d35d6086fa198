-- The blob store's table; runs on every start, so it only creates what is missing.
IF OBJECT_ID(N'[Blob].[Blobs]', N'U') IS NULL
CREATE TABLE [Blob].[Blobs] (
    [Path] NVARCHAR(450) NOT NULL,
    [Blob] VARBINARY(MAX) NOT NULL,
    [Compressed] BIT NOT NULL,
    [Size] INT NOT NULL,
    CONSTRAINT [PK_Blob.Blobs] PRIMARY KEY ([Path])
)
