/*
 * Lets a user punch in or out for one store and cash register. The constructor keeps both numbers,
 * and each punch button passes them with its request kind to Util.Open_QR_URL.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Renrozo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRPunchPage : ContentPage
    {
        private string storeNo = string.Empty;
        private string cashRegisterNo = string.Empty;

        public QRPunchPage(string StoreNo, string CashRegisterNo)
        {
            InitializeComponent();
            storeNo = StoreNo;
            cashRegisterNo = CashRegisterNo;
        }

        private void btnPunchIn_Clicked(object sender, EventArgs e)
        {
            Util.Open_QR_URL(QR_URL_Request.PUNCH_IN, storeNo, cashRegisterNo);
        }

        private void btnPunchOut_Clicked(object sender, EventArgs e)
        {
            Util.Open_QR_URL(QR_URL_Request.PUNCH_OUT, storeNo, cashRegisterNo);
        }

        private void btnCancel_Clicked(object sender, EventArgs e)
        {
            // Replaces the whole main page with a new scanner page instead of navigating back, so
            // cancelling starts scanning over.
            Application.Current.MainPage = new ZXingScanner().GetPage();
        }
    }
}
