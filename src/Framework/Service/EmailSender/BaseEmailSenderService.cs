/*
 * Gives email senders an abstract base. The constructor keeps the sender settings, the service
 * settings and the resolver in protected read-only fields for subclasses. Each subclass supplies
 * SendEmail, whose signature matches IEmailService.SendEmail.
 */
using System.Net.Mail;
using System.Threading.Tasks;
using GALREVAN.EmailService.Business;
using GALREVAN.EmailService.Business.Configs;

namespace GALREVAN.Framework.Service.EmailSender
{
    public abstract class BaseEmailSenderService
    {
        protected readonly EmailSettings _emailSetting;
        protected readonly EmailServiceSettings _emailServiceSettings;
        protected readonly IEmailSettingResolver _emailSettingResolver;

        protected BaseEmailSenderService(EmailSettings emailSetting, EmailServiceSettings emailServiceSettings, IEmailSettingResolver emailSettingResolver)
        {
            _emailSetting = emailSetting;
            _emailServiceSettings = emailServiceSettings;
            _emailSettingResolver = emailSettingResolver;
        }

        /// <summary>
        /// The emailSetting argument is separate from the _emailSetting field set in the
        /// constructor, and the two need not be the same instance.
        /// </summary>
        public abstract Task<bool> SendEmail(EmailSettings emailSetting, string sender, string recipients, string ccRecipients, string bccRecipients, string subject, string body, Attachment[] attachments);
    }
}
