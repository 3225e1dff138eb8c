/*
 * Binds the "EmailSettings" and "EmailServiceSettings" configuration sections to settings objects
 * and registers them, a setting resolver and the SMTP sender as singletons, so one SmtpService
 * instance with fixed settings serves every IEmailService request.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.EmailService.Business;
using GALREVAN.EmailService.Business.Configs;
using GALREVAN.Framework.Service.EmailSender;

namespace GALREVAN.EmailService
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterSmtpEmailComponents(this IServiceCollection services, IConfiguration configuration)
        {
            var config = configuration.GetSection("EmailSettings").Get<EmailSettings>();
            services.AddSingleton<EmailSettings>(config);
            var emailServiceConfig = configuration.GetSection("EmailServiceSettings").Get<EmailServiceSettings>();
            services.AddSingleton<EmailServiceSettings>(emailServiceConfig);
            // The "EmailSettings" section is bound a second time, into SmtpEmailSettings, so both
            // objects read their values from the same configuration block.
            var smtpEmailConfig = configuration.GetSection("EmailSettings").Get<SmtpEmailSettings>();
            services.AddSingleton<SmtpEmailSettings>(smtpEmailConfig);
            services.AddSingleton<IEmailSettingResolver, EmailSettingResolver>();
            // SmtpService's constructor takes the three settings objects and the resolver
            // registered above, so all four registrations must stay in place for it to resolve.
            services.AddSingleton<IEmailService, SmtpService>();

            return services;
        }
    }
}
