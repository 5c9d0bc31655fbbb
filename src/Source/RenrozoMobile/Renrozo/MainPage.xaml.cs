/*
 * Runs the scan button's flow on the start page, which first shows the stored base URL. The
 * scanned text is displayed and split into a base URL, saved in the shared Util.LocalhostURL, and
 * store and cash register numbers. A "/punch?" code replaces the app's main page with QRPunchPage;
 * any other code goes to Util.Open_QR_URL for login.
 */
using System;
using System.Net.NetworkInformation;

using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

using Xamarin.Essentials;
using Xamarin.Forms;

using Renrozo.Services;

namespace Renrozo
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();

            txtPrefixURL.Text = Util.LocalhostURL;
        }

        async void btnScan_Clicked(object sender, EventArgs e)
        {
            string result;

            try
            {
                result = await DependencyService.Get<IQrScanningService>().ScanAsync();
            }
            catch (Exception)
            {
                throw;
            }

            if (result == null || result.Length == 0)
                return;

            txtPrefixURL.Text = result;

            int index;
            string storeNo = String.Empty;
            string cashRegisterNo = String.Empty;

            if (result.Contains("/punch?"))
            {
                index = result.IndexOf("/punch");
                Util.LocalhostURL = result.Substring(0, index);

                index = result.IndexOf('?');
            }
            else
            {
                // Without "/punch?" the base ends at the first backslash; text with no backslash
                // is ignored.
                index = result.IndexOf('\\');
                if (index < 0)
                    return;
                Util.LocalhostURL = result.Substring(0, index);
            }

            string param = result.Substring(index + 1);

            if (param.Length > 0)
            {
                // Only the first two parts are used, so "12_3" gives store "12" and register "3".
                string[] tempArray = param.Split('_');
                // Fewer than two parts end the flow without navigating, although Util.LocalhostURL
                // has already changed.
                if (tempArray.Length < 2)
                    return;
                storeNo = tempArray[0];
                cashRegisterNo = tempArray[1];
            }

            if (result.Contains("/punch?"))
            {
                Application.Current.MainPage = new QRPunchPage(storeNo, cashRegisterNo);
            }
            else
            {
                Util.Open_QR_URL(QR_URL_Request.LOGIN, storeNo, cashRegisterNo);
            }
        }
    }
}
