/*
 * Declares an interface with no members, which EmailSettingResolver implements.
 */
namespace GALREVAN.EmailService.Business
{
    public interface IEmailSettingResolver
    {
    }
}
