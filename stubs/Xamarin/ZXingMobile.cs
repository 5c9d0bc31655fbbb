// Stands in for ZXing.Net.Mobile and ZXing.Net.Mobile.Forms: the scanner page, MobileBarcodeScanner and its
// options. Their camera is the phone's (Xamarin.Forms.Platform.Phone): a picture file, decoded with ZXing.Net.
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    /// <summary>
    /// Only AutoRotate is here; the library's options class also has others, such as
    /// PossibleFormats and TryHarder.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
    }

    public class MobileBarcodeScanner
    {
        // Opens the camera over the app until it sees a code; null if it is closed first.
        public Task<Result> Scan()
        {
            return Phone.OpenCamera(new MobileBarcodeScanningOptions());
        }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    // Scans while it is shown and IsScanning: each frame that the camera sees with a code in it raises OnScanResult.
    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
            Content = customOverlay;
        }

        public MobileBarcodeScanningOptions Options { get; }

        // The page starts scanning when it appears, here as soon as it is made: the app shows each one it makes.
        public bool IsScanning { get; set; } = true;

        public event ScanResultDelegate OnScanResult;

        internal void RaiseScanResult(Result result) => OnScanResult?.Invoke(result);
    }
}
