using System.Net.Http;

namespace BlobRepositoryService.Data {
  /// <summary>
  /// The repository resolver determines which repository to use depending on the context.
  /// To support different repositories for different tenant, implement a resolver that returns
  /// the correct repository. It is also possible to have proxy repositories for special logic,
  /// for example resolving static repo names, read from configuration, from strings like "default".
  /// </summary>
  public interface IRepositoryResolver {
    /// <summary>
    /// The request is passed so that the choice can depend on it; the single-repository endpoints
    /// answer 404 on null.
    /// </summary>
    IBlobRepository Resolve(string repository, HttpRequestMessage request);
  }
}
