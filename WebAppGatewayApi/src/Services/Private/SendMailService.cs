/*
 * Sends HTML e-mails through one SMTP client built from the mail host, user, password and sender
 * address in the app properties. Callers build an Email with a recipient, subject, body and
 * attachments, where CreateAttachment can wrap an embedded resource, and then call Send. Every
 * attachment is sent inline under its ContentId so the HTML body can refer to it. The service is a
 * single instance, so Send serializes use of the shared client with a lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using DorriNo.Common.Autofac;
using ConfigurationService.Client;
using log4net;

namespace WebAppGatewayApi.Services.Private
{
    [SingleInstance]
    class SendMailService : ISendMailService
    {
        private readonly SmtpClient client;
        private readonly IResourceService resourceService;
        private readonly MailAddress fromAddress;
        private readonly ILog log;

        /// <summary>
        /// Reads the four mail settings once. An invalid sender address makes the MailAddress
        /// constructor throw a FormatException here.
        /// </summary>
        public SendMailService(IResourceService resourceService, AppPropertiesBase appProperties, ILog log)
            : this(resourceService, appProperties.GetProperty(AppProperties.MailHost).StringValue(),
                appProperties.GetProperty(AppProperties.MailUser).StringValue(),
                appProperties.GetProperty(AppProperties.MailPassword).StringValue(),
                new MailAddress(appProperties.GetProperty(AppProperties.MailFromAddress).StringValue()),
                log)
        {
        }

        public SendMailService(IResourceService resourceService,string host,string mailUser,string mailPassword,MailAddress fromAddress, ILog log)
        {
            this.resourceService = resourceService;
            // Timeout is in milliseconds, so a send gives up after 10 seconds.
            client = new SmtpClient()
            {
                Host = host,
                Timeout = 10000,
                UseDefaultCredentials = false,
                Credentials = new NetworkCredential(mailUser, mailPassword),
                // Credentials go out only over TLS (STARTTLS); without a user the relay is used as is.
                EnableSsl = !string.IsNullOrEmpty(mailUser),
            };
            this.fromAddress = fromAddress;
            this.log = log;
        }

        public void Send(Email email)
        {
            // The body is sent as UTF-8 HTML, and a delivery status notification is requested only
            // on failure.
            var message = new MailMessage(fromAddress, email.ToAddress)
            {
                BodyEncoding = Encoding.UTF8,
                DeliveryNotificationOptions = DeliveryNotificationOptions.OnFailure,
                IsBodyHtml = true,
                Body = email.Text,
                Subject = email.Subject
            };

            foreach (var attachment in email.Attachments)
            {
                var content = new Attachment(attachment.ContentStream, attachment.Name)
                {
                    ContentId = attachment.ContentId
                };

                // Inline disposition together with the ContentId lets the HTML body embed the
                // attachment through a cid reference instead of listing it as a file.
                content.ContentDisposition.Inline = true;
                content.ContentDisposition.DispositionType = "inline";
                message.Attachments.Add(content);
            }

            log.Info($"Sending mail to {message.To} using {client.Host}");
            // SmtpClient allows only one send at a time, so the lock stops concurrent callers of
            // this shared instance from failing with InvalidOperationException.
            lock (client) { client.Send(message); }
        }

        /// <summary>
        /// The name serves both as the resource looked up through IResourceService and as the
        /// attachment's file name.
        /// </summary>
        public Email.Attachment CreateAttachment(string name, string contentId)
        {
            return new Email.Attachment(resourceService.GetResourceStream(name), name, contentId);
        }
    }

    /// <summary>
    /// Holds a fixed recipient, subject, HTML text and attachment list for Send.
    /// </summary>
    public class Email
    {
        private readonly MailAddress toAddress;
        private readonly string subject;
        private readonly string text;
        private readonly List<Attachment> attachments;

        public Email(MailAddress toAddress, string subject, string text)
            : this(toAddress, subject, text, Enumerable.Empty<Attachment>())
        {
        }

        public Email(MailAddress toAddress, string subject, string text, IEnumerable<Attachment> attachments)
        {
            this.toAddress = toAddress;
            this.subject = subject;
            this.text = text;
            // ToList enumerates the given sequence once and keeps that snapshot. A null sequence
            // throws here.
            this.attachments = attachments.ToList();
        }

        public MailAddress ToAddress => toAddress;

        public string Subject => subject;

        public string Text => text;

        public List<Attachment> Attachments => attachments;

        /// <summary>
        /// Holds the stream by reference. The stream is read only when the message is sent, so it
        /// must stay open until then.
        /// </summary>
        public class Attachment
        {
            private readonly Stream contentStream;
            private readonly string name;
            private readonly string contentId;

            public Attachment(Stream contentStream, string name, string contentId)
            {
                this.contentStream = contentStream;
                this.name = name;
                this.contentId = contentId;
            }

            public Stream ContentStream => contentStream;

            public string Name => name;

            public string ContentId => contentId;
        }
    }
}
