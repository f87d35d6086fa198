-- The blob store's procedures (read, write, delete one blob by path); runs on every start, so each is dropped and created anew.
IF OBJECT_ID(N'[Blob].[GetBlob]', N'P') IS NOT NULL DROP PROCEDURE [Blob].[GetBlob]
GO
CREATE PROCEDURE [Blob].[GetBlob] @Path NVARCHAR(450)
AS
SELECT [Path], [Blob], [Compressed], [Size] FROM [Blob].[Blobs] WHERE [Path] = @Path
GO
IF OBJECT_ID(N'[Blob].[PutBlob]', N'P') IS NOT NULL DROP PROCEDURE [Blob].[PutBlob]
GO
-- Answers 1 when the blob was written, 0 when it exists and @Overwrite is 0.
CREATE PROCEDURE [Blob].[PutBlob] @Path NVARCHAR(450), @Blob VARBINARY(MAX), @Compressed BIT, @Overwrite BIT
AS
IF EXISTS (SELECT 1 FROM [Blob].[Blobs] WHERE [Path] = @Path)
BEGIN
    IF @Overwrite = 0
    BEGIN
        SELECT CAST(0 AS BIT)
        RETURN
    END
    UPDATE [Blob].[Blobs] SET [Blob] = @Blob, [Compressed] = @Compressed, [Size] = DATALENGTH(@Blob) WHERE [Path] = @Path
END
ELSE
    INSERT INTO [Blob].[Blobs] ([Path], [Blob], [Compressed], [Size]) VALUES (@Path, @Blob, @Compressed, DATALENGTH(@Blob))
SELECT CAST(1 AS BIT)
GO
IF OBJECT_ID(N'[Blob].[DeleteBlob]', N'P') IS NOT NULL DROP PROCEDURE [Blob].[DeleteBlob]
GO
CREATE PROCEDURE [Blob].[DeleteBlob] @Path NVARCHAR(450)
AS
DELETE FROM [Blob].[Blobs] WHERE [Path] = @Path
