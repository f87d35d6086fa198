namespace BlobRepositoryService.Data {
  /// <summary>
  /// A stored blob as it was sent.
  /// </summary>
  public class BlobOut {
    public byte[] Blob { get; set; }
  }

  public class BlobOutWithPath : BlobOut {
    public string Path { get; set; }
  }
}
