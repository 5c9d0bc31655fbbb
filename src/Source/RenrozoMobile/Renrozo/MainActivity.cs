using System;
using System.IO;
using System.Threading.Tasks;
using Renrozo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using ZXing.Mobile;

namespace Renrozo
{
    // The app's start: what the phone platform's project does (Forms init, the services, the App to the platform).
    public static class MainActivity
    {
        public static void Main()
        {
            Forms.Init();
            DependencyService.Register<IQrScanningService, QrScanningService>();
            DependencyService.Register<IMyAppService, MyAppService>();
            Phone.LoadApplication(new App());
        }
    }

    public class QrScanningService : IQrScanningService
    {
        public async Task<string> ScanAsync()
        {
            var scanner = new MobileBarcodeScanner();
            var result = await scanner.Scan();
            return result?.Text;
        }
    }

    public class MyAppService : IMyAppService
    {
        public void CloseApplication()
        {
            Environment.Exit(0);
        }

        // This device's id: here the machine's.
        public string DeviceId()
        {
            return File.ReadAllText("/etc/machine-id").Trim();
        }
    }
}
