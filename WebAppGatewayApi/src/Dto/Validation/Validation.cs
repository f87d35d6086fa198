// The library controller imports this namespace; none of its types is used yet.
namespace WebAppGatewayApi.Dto.Validation
{
}
