namespace GALREVAN.EmailService.Business.Configs
{
    /// <summary>
    /// Bound from the "EmailServiceSettings" section and handed to BaseEmailSenderService.
    /// </summary>
    public class EmailServiceSettings
    {
    }
}
