using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Renrozo
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // The app opens on the scanner page, which is what OnResume re-arms.
            MainPage = new ZXingScanner().GetPage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            // The scanner page stops once it has read a code: it scans again.
            if (MainPage is ZXingScannerPage scanPage)
                scanPage.IsScanning = true;
        }
    }
}
