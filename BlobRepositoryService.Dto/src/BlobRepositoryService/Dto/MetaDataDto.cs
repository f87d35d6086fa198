/*
 * Declares an empty class, so its instances carry no data at all.
 */
namespace BlobRepositoryService.Dto
{
    public class MetaDataDto
    {
    }
}
