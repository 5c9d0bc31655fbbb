/*
 * Builds a barcode scanner page with a camera overlay and decodes each scanned value into a base
 * address plus store and cash register numbers. A value containing "/punch?" switches the app to
 * QRPunchPage. Any other value must contain a backslash and starts a login request through
 * Util.Open_QR_URL. The handler stores the base address in Util.LocalhostURL first, and
 * Open_QR_URL builds its request from that shared field.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Renrozo
{
    public class ZXingScanner
    {
        /// <summary>
        /// Kept in a field so the scan handler can stop scanning on the same page this method
        /// returns.
        /// </summary>
        ZXingScannerPage scanPage;
        public ZXingScannerPage GetPage()
        {
            var grid = new Grid();
            grid.RowDefinitions = new RowDefinitionCollection();
            // The top and bottom bands are a fixed 100 high, and two equal star rows sit around a
            // 1-high row, so the red guide line stays centred over the camera view.
            grid.RowDefinitions.Add(new RowDefinition { Height = 100 });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = 100 });


            var topLayout = new Label
            {
                Text = "Visual Retail Plus",
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                BackgroundColor = Color.FromHex("#2c384c"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            grid.Children.Add(topLayout, 0, 0);

            //cam box
            var boxLine = new BoxView()
            {
                Color = Color.Red,
                HeightRequest = 1
            };
            grid.Children.Add(boxLine, 0, 2);

            var bottomLayout = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                BackgroundColor = Color.FromHex("#2c384c"),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            grid.Children.Add(bottomLayout, 0, 4);

            // The grid is drawn as an overlay above the camera preview, and auto-rotation is
            // turned off.
            scanPage = new ZXingScannerPage(new ZXing.Mobile.MobileBarcodeScanningOptions() { AutoRotate = false }, grid);

            scanPage.OnScanResult += (result) =>
            {
                if (result == null)
                    return;

                string sQRValue = result.Text;
                int iPosition;
                string sStoreNo = string.Empty;
                string sCashRegisterNo = string.Empty;

                // For a punch code such as "base/punch?12_3", the base address is "base", and
                // iPosition then moves to the "?" so that Param becomes "12_3".
                if (sQRValue.Contains("/punch?"))
                {
                    iPosition = sQRValue.IndexOf("/punch");
                    Util.LocalhostURL = sQRValue.Substring(0, iPosition);

                    iPosition = sQRValue.IndexOf("?");
                }
                else
                {
                    //Login QR scan
                    iPosition = sQRValue.IndexOf("\\");
                    // For a login code such as "base\12_3", the value splits at the backslash into
                    // "base" and Param "12_3". A value with no backslash is ignored and scanning
                    // continues.
                    if (iPosition < 0)
                        return;
                    Util.LocalhostURL = sQRValue.Substring(0, iPosition); //http://localhost:xxxx/QRCodeSampleApplication/QRCodes

                }

                string Param = sQRValue.Substring(iPosition + 1);

                // An empty Param leaves both numbers empty but still goes on. A non-empty Param
                // needs two underscore parts, so "12_3" gives store 12 and register 3, and any
                // extra parts are ignored. With fewer parts the result is dropped and scanning
                // continues.
                if (Param.Length > 0)
                {
                    string[] objparam = Param.Split('_');
                    if (objparam.Length < 2)
                        return;
                    sStoreNo = objparam[0];
                    sCashRegisterNo = objparam[1];
                }

                // Scanning stops only after a value is accepted, so later frames cannot navigate a
                // second time.
                scanPage.IsScanning = false;
                if (sQRValue.Contains("/punch?"))
                { 
                    // The page change and the browser launch are posted to the main thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {

                        Application.Current.MainPage = new QRPunchPage(sStoreNo, sCashRegisterNo);
                    }); 
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Util.Open_QR_URL(QR_URL_Request.LOGIN, sStoreNo, sCashRegisterNo);
                    });
                }
            };

            return scanPage;
        }
    }
}
