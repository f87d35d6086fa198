/*
 * Each member's name is sent as the repository URL segment.
 */
namespace BlobRepositoryService.Client
{
    public enum Repository
    {
        Default,
        DefaultTenant,
        SpecStore
    }
}
