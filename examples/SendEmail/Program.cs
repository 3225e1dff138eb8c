/*
 * Reads settings from appsettings.json in the program's base directory and then from environment
 * variables, where later sources override earlier ones. It registers the SMTP email components,
 * resolves the email service and the sender settings, sends one email built from the command-line
 * arguments and prints whether it was sent.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.EmailService;
using GALREVAN.EmailService.Business;
using GALREVAN.EmailService.Business.Configs;

namespace SendEmail
{
    // Usage: SendEmail recipients cc bcc subject htmlBody [attachment paths...]
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .AddEnvironmentVariables()
                .Build();
            var services = new ServiceCollection().RegisterSmtpEmailComponents(configuration).BuildServiceProvider();
            var emailService = services.GetRequiredService<IEmailService>();
            var emailSettings = services.GetRequiredService<EmailSettings>();
            // Arguments after the first five are file paths that become attachments, so five
            // arguments give an empty array.
            var attachments = args.Skip(5).Select(path => new Attachment(path)).ToArray();

            // Fewer than five arguments make this indexing throw. The tests expect an empty sender
            // to fall back to the configured EmailSettings.Sender.
            var sent = await emailService.SendEmail(emailSettings, "", args[0], args[1], args[2], args[3], args[4], attachments);
            Console.WriteLine(sent ? "Email sent." : "Email not sent.");
        }
    }
}
