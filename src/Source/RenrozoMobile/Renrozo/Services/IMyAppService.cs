/*
 * Declares platform hooks for closing the app and reading a device identifier.
 */
namespace Renrozo.Services
{
    public interface IMyAppService
    {
        void CloseApplication();

        string DeviceId();
    }
}
