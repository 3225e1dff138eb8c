namespace GALREVAN.EmailService.Business.Configs
{
    /// <summary>
    /// The SMTP server and credentials, bound from the same "EmailSettings" section.
    /// </summary>
    public class SmtpEmailSettings
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool EnableSsl { get; set; }
    }
}
