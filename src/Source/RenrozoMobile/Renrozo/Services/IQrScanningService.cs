/*
 * Declares an asynchronous QR scan whose result comes back as a string.
 */
using System.Threading.Tasks;

namespace Renrozo.Services
{
    public interface IQrScanningService
    {
        Task<string> ScanAsync();
    }
}
