/*
 * Builds a ReadQR address under the base address in LocalhostURL from a request type, the device
 * identifier and the store and register numbers, then opens it in the system browser. The scanner
 * sets LocalhostURL before it calls this method.
 */
using System;
using Renrozo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Renrozo
{
    public class Util
    {
        public  static readonly string QR_REQUEST_LOGIN_URL = "login";
        public static readonly string QR_REQUEST_PUNCH_URL = "punch";
        public static string LocalhostURL;

        public static async void Open_QR_URL(QR_URL_Request request, string storeNo, string CashRegisterNo)
        {
            // For example, LOGIN with device "D1", store "12" and register "3" gives base +
            // "/MainMenu/ReadQR?Param=login^D1^12^3".
            string sQRRequestURL = LocalhostURL + "/MainMenu/ReadQR?Param=";

            switch (request)
            {
                case QR_URL_Request.LOGIN:
                    sQRRequestURL += "login^";
                    break;
                case QR_URL_Request.PUNCH_IN:
                    sQRRequestURL += "punchin^";
                    break;
                case QR_URL_Request.PUNCH_OUT:
                    sQRRequestURL += "punchout^";
                    break;
                // A request value outside the three cases adds no action prefix.
                default:
                    break;
            }
            string deviceId = DependencyService.Get<IMyAppService>().DeviceId();

            sQRRequestURL = sQRRequestURL + deviceId + "^" + storeNo + "^" + CashRegisterNo;

            try
            {
                await Browser.OpenAsync(new Uri(sQRRequestURL), BrowserLaunchMode.SystemPreferred);
            }
            catch(Exception ex)
            {
                // The method is async void, so a malformed address or a failed launch is shown
                // here as an alert. If the scanner is the main page, scanning then resumes.
                await App.Current.MainPage.DisplayAlert("Error", ex.Message, "OK");
                if (App.Current.MainPage is ZXingScannerPage scanPage)
                    scanPage.IsScanning = true;
            }
        }
    }

    public enum QR_URL_Request
    {
        LOGIN = 0,
        PUNCH_IN = 1,
        PUNCH_OUT = 2
    }
}
