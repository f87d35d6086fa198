using System.Collections.Generic;
using System.Linq;
using DorriNo.Common.Compression;
using Npgsql;

namespace BlobRepositoryService.Data.Private {
  /// <summary>
  /// The blobs of one database, in the table "Blob"."Blobs" (schema/Blob.sql, the standalone's Blobs.sql). Every row
  /// holds gzip: a blob sent plain is gzipped here (Compressed false, as the standalone's importer stores raw data) and
  /// read back plain; a blob sent gzipped (Compressed true) is kept and read back as sent. Size is the stored length.
  /// </summary>
  internal class BlobRepository : IBlobRepository {
    private readonly string readConnectionString;
    private readonly string writeConnectionString;

    public BlobRepository(string readConnectionString, string writeConnectionString) {
      this.readConnectionString = readConnectionString;
      this.writeConnectionString = writeConnectionString;
    }

    public BlobOut GetBlob(string path) {
      return GetBlobs(new[] { path }).FirstOrDefault();
    }

    /// <summary>
    /// Paths with no blob are left out.
    /// </summary>
    public IEnumerable<BlobOutWithPath> GetBlobs(IEnumerable<string> paths) {
      var blobs = new List<BlobOutWithPath>();
      using(var connection = Open(readConnectionString))
      using(var command = new NpgsqlCommand("SELECT \"Path\", \"Blob\", \"Compressed\" FROM \"Blob\".\"Blobs\" WHERE \"Path\" = ANY(@paths)", connection)) {
        command.Parameters.AddWithValue("paths", paths.ToArray());
        using(var reader = command.ExecuteReader()) {
          while(reader.Read()) {
            var blob = (byte[])reader[1];
            blobs.Add(new BlobOutWithPath { Path = reader.GetString(0), Blob = reader.GetBoolean(2) ? blob : GZipHelper.Decompress(blob) });
          }
        }
      }
      return blobs;
    }

    /// <summary>
    /// False when a blob is stored under the path already and Overwrite is not set.
    /// </summary>
    public bool PutBlob(BlobIn blob) {
      using(var connection = Open(writeConnectionString)) {
        return Put(connection, blob);
      }
    }

    public void PutBlobs(IEnumerable<BlobIn> blobs) {
      using(var connection = Open(writeConnectionString))
      using(var transaction = connection.BeginTransaction()) {
        foreach(var blob in blobs)
          Put(connection, blob);
        transaction.Commit();
      }
    }

    public void DeleteBlob(string path) {
      using(var connection = Open(writeConnectionString))
      using(var command = new NpgsqlCommand("DELETE FROM \"Blob\".\"Blobs\" WHERE \"Path\" = @path", connection)) {
        command.Parameters.AddWithValue("path", path);
        command.ExecuteNonQuery();
      }
    }

    private static bool Put(NpgsqlConnection connection, BlobIn blob) {
      var stored = blob.Compressed ? blob.Blob : GZipHelper.Compress(blob.Blob);
      var onConflict = blob.Overwrite
        ? "UPDATE SET \"Blob\" = EXCLUDED.\"Blob\", \"Compressed\" = EXCLUDED.\"Compressed\", \"Size\" = EXCLUDED.\"Size\""
        : "NOTHING";
      using(var command = new NpgsqlCommand("INSERT INTO \"Blob\".\"Blobs\" (\"Path\", \"Blob\", \"Compressed\", \"Size\") VALUES (@path, @blob, @compressed, @size) ON CONFLICT (\"Path\") DO " + onConflict, connection)) {
        command.Parameters.AddWithValue("path", blob.Path);
        command.Parameters.AddWithValue("blob", stored);
        command.Parameters.AddWithValue("compressed", blob.Compressed);
        command.Parameters.AddWithValue("size", stored.Length);
        return command.ExecuteNonQuery() == 1;
      }
    }

    private static NpgsqlConnection Open(string connectionString) {
      var connection = new NpgsqlConnection(connectionString);
      connection.Open();
      return connection;
    }
  }
}
