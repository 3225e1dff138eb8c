using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Xunit;
using GALREVAN.EmailService;
using GALREVAN.EmailService.Business;
using GALREVAN.EmailService.Business.Configs;
using GALREVAN.Framework.Service.EmailSender;

namespace GALREVAN.Tests
{
    public class SmtpEmailTests
    {
        /// <summary>
        /// Filled by the server callback with the envelope sender, the envelope recipients and the
        /// message parsed by MimeKit.
        /// </summary>
        private readonly List<(string From, string[] To, MimeMessage Message)> _received = new();
        private readonly int _port;

        public SmtpEmailTests()
        {
            // Binding port 0 lets the OS choose a free port. Stopping the listener releases it so
            // the stub can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The start task is not awaited, so the constructor returns while the server keeps
            // listening. Its credentials match Register's defaults.
            _ = SmtpStub.Program.Start(_port, "user", "secret", (from, to, message) =>
                _received.Add((from, to, MimeMessage.Load(new MemoryStream(message)))));
        }

        /// <summary>
        /// The defaults give a working configuration, and each test changes one of them.
        /// </summary>
        private IServiceProvider Register(string name = "Back end", string password = "secret", bool enableSsl = false, bool withServiceSettings = true)
        {
            // The SMTP server fields share the "EmailSettings" section with the sender fields.
            // bool.ToString gives "True" or "False", which the binder parses back.
            var settings = new Dictionary<string, string>
            {
                ["EmailSettings:Sender"] = "sender@example.com",
                ["EmailSettings:Name"] = name,
                ["EmailSettings:Host"] = "localhost",
                ["EmailSettings:Port"] = _port.ToString(),
                ["EmailSettings:Username"] = "user",
                ["EmailSettings:Password"] = password,
                ["EmailSettings:EnableSsl"] = enableSsl.ToString(),
            };
            if (withServiceSettings)
            {
                // This key only makes the section present; EmailServiceSettings declares no
                // properties, so the value itself binds to nothing.
                settings["EmailServiceSettings:Provider"] = "Smtp";
            }
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            return new ServiceCollection().RegisterSmtpEmailComponents(configuration).BuildServiceProvider();
        }

        private static Task<bool> Send(IServiceProvider services, string sender = "")
        {
            return services.GetRequiredService<IEmailService>().SendEmail(services.GetRequiredService<EmailSettings>(),
                sender, "to1@example.com", "", "", "Subject", "<p>Body</p>", null);
        }

        [Fact]
        public void RegistrationSharesOneSmtpServiceAndBindsOneSection()
        {
            var services = Register();

            var emailService = services.GetRequiredService<IEmailService>();
            // IsType demands exactly SmtpService, and Same shows both resolutions return one
            // instance.
            Assert.IsType<SmtpService>(emailService);
            Assert.Same(emailService, services.GetRequiredService<IEmailService>());
            Assert.Equal("sender@example.com", services.GetRequiredService<EmailSettings>().Sender);
            // The port comes from the same EmailSettings keys, showing that one section feeds both
            // settings types.
            Assert.Equal(_port, services.GetRequiredService<SmtpEmailSettings>().Port);
        }

        [Fact]
        public void RegistrationThrowsWhenASectionIsMissing()
        {
            // Registration itself is expected to throw when the EmailServiceSettings section is
            // absent.
            Assert.Throws<ArgumentNullException>(() => Register(withServiceSettings: false));
        }

        [Fact]
        public async Task SendEmailDeliversTheWholeMessage()
        {
            var services = Register();
            using var attachment = new Attachment(new MemoryStream(Encoding.UTF8.GetBytes("attached")), "note.txt", "text/plain");

            // The double comma leaves an empty entry that must be dropped, and the empty sender
            // must fall back to the configured address.
            var sent = await services.GetRequiredService<IEmailService>().SendEmail(services.GetRequiredService<EmailSettings>(),
                "", "to1@example.com,,to2@example.com", "cc@example.com", "bcc@example.com", "Subject", "<p>Body</p>", new[] { attachment });

            Assert.True(sent);
            var (from, to, message) = Assert.Single(_received);
            Assert.Equal("sender@example.com", from);
            // Bcc reaches the SMTP envelope, and the next checks require it to be absent from the
            // message headers.
            Assert.Contains("bcc@example.com", to);
            var sender = Assert.IsType<MailboxAddress>(Assert.Single(message.From));
            Assert.Equal(("Back end", "sender@example.com"), (sender.Name, sender.Address));
            Assert.Equal(new[] { "to1@example.com", "to2@example.com" }, message.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("cc@example.com", Assert.Single(message.Cc.Mailboxes).Address);
            Assert.Empty(message.Bcc);
            Assert.Equal("Subject", message.Subject);
            Assert.Equal("<p>Body</p>", message.HtmlBody);
            // A text/plain attachment parses as a TextPart, whose Text decodes back to the
            // original string.
            var part = Assert.IsType<TextPart>(Assert.Single(message.Attachments));
            Assert.Equal(("note.txt", "attached"), (part.FileName, part.Text));
        }

        [Fact]
        public async Task SenderWithoutNameIsItsOwnDisplayName()
        {
            // With no configured Name, the explicit sender overrides the configured one and also
            // becomes the display name.
            Assert.True(await Send(Register(name: null), "other@example.com"));

            var sender = Assert.IsType<MailboxAddress>(Assert.Single(Assert.Single(_received).Message.From));
            Assert.Equal(("other@example.com", "other@example.com"), (sender.Name, sender.Address));
        }

        [Fact]
        public async Task MissingPasswordThrows()
        {
            // ThrowsAsync requires exactly Exception, not a subclass.
            var error = await Assert.ThrowsAsync<Exception>(() => Send(Register(password: "")));
            Assert.Equal("Email configuration is invalid.", error.Message);
        }

        [Theory]
        [InlineData("wrong", false)]
        [InlineData("secret", true)]
        public async Task FailedConnectionOrAuthenticationReturnsFalse(string password, bool enableSsl)
        {
            // Both failures must return false rather than throw, and nothing may arrive.
            Assert.False(await Send(Register(password: password, enableSsl: enableSsl)));
            Assert.Empty(_received);
        }
    }
}
