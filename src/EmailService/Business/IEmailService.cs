/*
 * Declares one send operation that resolves to a success flag. The tests expect empty entries in
 * the comma-separated address strings to be skipped.
 */
using System.Net.Mail;
using System.Threading.Tasks;
using GALREVAN.EmailService.Business.Configs;

namespace GALREVAN.EmailService.Business
{
    public interface IEmailService
    {
        Task<bool> SendEmail(EmailSettings emailSetting, string sender, string recipients, string ccRecipients, string bccRecipients, string subject, string body, Attachment[] attachments);
    }
}
