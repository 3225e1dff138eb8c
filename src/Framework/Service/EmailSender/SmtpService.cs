/*
 * Sends one email over SMTP with MailKit. Each call first checks the injected SMTP credentials and
 * host, then picks the sender address and display name, and builds a MIME message from
 * comma-separated recipient lists, an HTML body and any attachments. It then connects,
 * authenticates, sends and disconnects. A configuration error is thrown to the caller, while any
 * failure while building or sending is written to the console and reported as false.
 */
using System;
using System.Net.Mail;
using System.Threading.Tasks;
using MailKit.Security;
using MimeKit;
using GALREVAN.EmailService.Business;
using GALREVAN.EmailService.Business.Configs;

namespace GALREVAN.Framework.Service.EmailSender
{
    public class SmtpService : BaseEmailSenderService, IEmailService
    {
        private readonly SmtpEmailSettings _smtpEmailSettings;

        public SmtpService(SmtpEmailSettings SmtpEmailSettings, EmailSettings emailSetting, EmailServiceSettings emailServiceSettings, IEmailSettingResolver emailSettingResolver) : base(emailSetting, emailServiceSettings, emailSettingResolver)
        {
            // Only the SMTP settings are kept here; the other three dependencies go to the base
            // class.
            _smtpEmailSettings = SmtpEmailSettings ?? throw new ArgumentNullException(nameof(SmtpEmailSettings));
        }

      
        public override async Task<bool> SendEmail(EmailSettings emailSetting, string sender, string recipients, string ccRecipients, string bccRecipients, string subject, string body, Attachment[] attachments)
        {
         
           
            string senderName;

            // This check runs outside the try block, so missing credentials or host surface as an
            // exception rather than a false return.
            if (string.IsNullOrWhiteSpace(
                    _smtpEmailSettings.Username) || 
                    string.IsNullOrWhiteSpace(_smtpEmailSettings.Password)  || 
                    string.IsNullOrWhiteSpace(_smtpEmailSettings.Host))
            {
                throw new Exception("Email configuration is invalid.");
            }

            // The fallback sender comes from the emailSetting argument, not from the injected
            // settings.
            if (string.IsNullOrEmpty(sender))
            {
                sender = emailSetting.Sender;
            }

            // The display name falls back to the address itself, so with an empty Name and sender
            // "a@x" the From header shows "a@x" as both name and address.
            if (!string.IsNullOrEmpty(emailSetting.Name))
            {
                senderName = emailSetting.Name;
            }
            else
            {
                senderName = sender;
            }
            
                try
                {
                    var message = new MimeMessage();
                    message.From.Add(new MailboxAddress(senderName, sender));

                    // Add recipients
                    var toRecipients = recipients?.Split(",") ?? Array.Empty<string>();
                    // Entries are not trimmed, so "a@x, b@x" yields " b@x" with its leading space
                    // as both name and address. Blank entries, such as those from "a@x,,b@x" or a
                    // trailing comma, are skipped.
                    foreach (var recipient in toRecipients)
                    {
                        if (!string.IsNullOrWhiteSpace(recipient))
                        {
                            message.To.Add(new MailboxAddress(recipient, recipient));
                        }
                    }

                    // Add CC recipients
                    var ccRecipientsList = ccRecipients?.Split(",") ?? Array.Empty<string>();
                    foreach (var ccRecipient in ccRecipientsList)
                    {
                        if (!string.IsNullOrWhiteSpace(ccRecipient))
                        {
                            message.Cc.Add(new MailboxAddress(ccRecipient, ccRecipient));
                        }
                    }
                    
                    // Bcc entries follow the same split-and-skip-blanks rule as To and Cc.
                    var bccRecipientsList = bccRecipients?.Split(",") ?? Array.Empty<string>();
                    foreach (var bccRecipient in bccRecipientsList)
                    {
                        if (!string.IsNullOrWhiteSpace(bccRecipient))
                        {
                            message.Bcc.Add(new MailboxAddress(bccRecipient, bccRecipient));
                        }
                    }

                    // Set email subject
                    message.Subject = subject;

                    // Set email body
                    var bodyBuilder = new BodyBuilder { HtmlBody = body };
                    // Attachments with a null ContentStream are dropped without notice. The others
                    // keep their declared media type and name and are base64-encoded.
                    if (attachments != null && attachments.Length > 0)
                    {
                        foreach (var attachment in attachments)
                        {
                            if (attachment.ContentStream != null)
                            {
                                var mimePart = new MimePart(attachment.ContentType.MediaType)
                                {
                                    Content = new MimeContent(attachment.ContentStream),
                                    ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                                    ContentTransferEncoding = ContentEncoding.Base64,
                                    FileName = attachment.Name
                                };

                                bodyBuilder.Attachments.Add(mimePart);
                            }
                        }
                    }

                    message.Body = bodyBuilder.ToMessageBody();

                    // Create and configure the SMTP client
                    using (var smtpClient = new MailKit.Net.Smtp.SmtpClient())
                    {
                        // EnableSsl selects STARTTLS on a plain connection rather than implicit
                        // TLS; when it is false, no encryption is requested.
                        var secureSocketOptions = _smtpEmailSettings.EnableSsl ? SecureSocketOptions.StartTls : SecureSocketOptions.None;
                        await smtpClient.ConnectAsync(_smtpEmailSettings.Host, _smtpEmailSettings.Port, secureSocketOptions);

                        // Authenticate
                        await smtpClient.AuthenticateAsync(_smtpEmailSettings.Username, _smtpEmailSettings.Password);

                        // Send the email
                        await smtpClient.SendAsync(message);
                        // Disconnecting with true sends QUIT before closing the connection. The
                        // using block disposes the client even if an earlier await throws.
                        await smtpClient.DisconnectAsync(true);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Connection, authentication and send errors all end here, so the caller
                    // receives only false and never the exception itself.
                    Console.WriteLine($"Email sending failed: {ex.Message}");
                    return false;
                }
            
        }
    
    }
}
