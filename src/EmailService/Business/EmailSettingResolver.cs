/*
 * Implements IEmailSettingResolver, which declares no members, so the class is empty.
 */
namespace GALREVAN.EmailService.Business
{
    public class EmailSettingResolver : IEmailSettingResolver
    {
    }
}
