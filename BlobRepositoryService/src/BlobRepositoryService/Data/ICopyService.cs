using System.Collections.Generic;

namespace BlobRepositoryService.Data {
  /// <summary>
  /// The copy service copies files from one <see cref="IBlobRepository"/> to another.
  /// It can be used for internal purposes within a <see cref="IBlobRepository"/>, for example to copy from one repository
  /// to a backup repository. 
  /// </summary>
  public interface ICopyService {
    /// <summary>
    /// Paths are kept unchanged in the destination; there is no renaming map like the copy
    /// endpoint's.
    /// </summary>
    void Copy(IBlobRepository source, IBlobRepository dest, IEnumerable<string> paths);
  }
}
