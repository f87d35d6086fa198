/*
 * Sends Email messages and builds attachments identified by a name and a content id.
 */
using WebAppGatewayApi.Services.Private;

namespace WebAppGatewayApi.Services
{
    public interface ISendMailService
    {
        void Send( Email email );
        Email.Attachment CreateAttachment( string name, string contentId );
    }
}
