namespace BlobRepositoryService.Data {
  /// <summary>
  /// A blob to store: Compressed when the caller sent it gzipped already, Overwrite to replace a
  /// blob stored under the same path.
  /// </summary>
  public class BlobIn {
    public string Path { get; set; }
    public byte[] Blob { get; set; }
    public bool Compressed { get; set; }
    public bool Overwrite { get; set; }
  }
}
