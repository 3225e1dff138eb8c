namespace GALREVAN.EmailService.Business.Configs
{
    /// <summary>
    /// The sender address and display name, bound from the "EmailSettings" section.
    /// </summary>
    public class EmailSettings
    {
        public string Sender { get; set; }
        public string Name { get; set; }
    }
}
