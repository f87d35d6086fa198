using System.Collections.Generic;

namespace BlobRepositoryService.Data {
  /// <summary>
  /// Interface for repositories. A repository represents a storage location for blobs.
  /// It should normally not be used directly since all access is implemented via <see cref="BlobRepositoryService.Controllers.BlobController"/>.
  /// The IBlobRepository interface encapsulates storage and retrival of blobs as well as actions that need to be
  /// performed subsequent to such steps, typically notifications to other services etc.
  /// </summary>
  public interface IBlobRepository {
    /// <summary>
    /// The controller answers 404 when this returns null.
    /// </summary>
    BlobOut GetBlob(string path);
    IEnumerable<BlobOutWithPath> GetBlobs(IEnumerable<string> paths);
    /// <summary>
    /// The controller answers the returned flag (200 either way).
    /// </summary>
    bool PutBlob(BlobIn blob);
    void PutBlobs(IEnumerable<BlobIn> blobs);
    void DeleteBlob(string path);
  }
}
