// Stands in for the phone: its platform (what Xamarin.Forms.Platform.Android's FormsAppCompatActivity does with
// LoadApplication), its screen and its camera. The platform runs the App: it shows the current page as text
// (labels, entries, buttons) and takes a line at a time: a picture file's path is what the camera sees, a
// button's text taps that button, "end" (or the end of the input) ends. Alerts and the browser print here too.
// An alert stays over the page until the next line (whatever it says) taps its button. The browser comes to the
// front after the line during which it was opened (the app sleeps); the user is back in the app before the next
// line (the app resumes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StbImageSharp;
using Xamarin.Essentials;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Xamarin.Forms.Platform
{
    public static class Phone
    {
        static TaskCompletionSource<Result> camera;
        static MobileBarcodeScanningOptions cameraOptions;
        static TaskCompletionSource<bool> alert;
        static string alertButton;

        public static TextReader Input { get; set; } = Console.In;
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// FormsAppCompatActivity's LoadApplication returns once the app is set up; this one runs
        /// the whole session, reading lines until the input ends, and sends sleep before it
        /// returns.
        /// </summary>
        public static void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("You MUST call Xamarin.Forms.Init(); prior to using it.");
            application.SendStart();
            Show(application.MainPage);
            string line;
            while ((line = Input.ReadLine()?.Trim()) != null && line != "end")
            {
                if (line.Length == 0)
                    continue;
                int opened = Browser.Opened.Count;
                if (alert != null)
                    CloseAlert();
                else if (File.Exists(line))
                    See(application.MainPage, line);
                else
                    Tap(application.MainPage, line);
                if (Browser.Opened.Count > opened)
                {
                    application.SendSleep();
                    application.SendResume();
                }
                Show(application.MainPage);
            }
            CloseCamera(null);
            alert = null;
            application.SendSleep();
        }

        internal static Task<Result> OpenCamera(MobileBarcodeScanningOptions options)
        {
            cameraOptions = options;
            camera = new TaskCompletionSource<Result>();
            return camera.Task;
        }

        static void CloseCamera(Result result)
        {
            TaskCompletionSource<Result> open = camera;
            camera = null;
            open?.SetResult(result);
        }

        internal static Task OpenAlert(string button)
        {
            alertButton = button;
            alert = new TaskCompletionSource<bool>();
            return alert.Task;
        }

        static void CloseAlert()
        {
            TaskCompletionSource<bool> open = alert;
            alert = null;
            open.SetResult(true);
        }

        static void See(Page page, string picture)
        {
            ZXingScannerPage scanner = page as ZXingScannerPage;
            if (camera == null && scanner?.IsScanning != true)
            {
                Output.WriteLine(scanner == null ? "camera: not open" : "camera: not scanning");
                return;
            }
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(picture), ColorComponents.RedGreenBlueAlpha);
            BarcodeReaderGeneric reader = new BarcodeReaderGeneric { AutoRotate = (camera != null ? cameraOptions : scanner.Options).AutoRotate ?? false };
            Result result = reader.Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));
            Output.WriteLine(result == null ? "camera: no code in " + picture : "camera: " + result.Text);
            if (result == null)
                return;
            // The scanner page's camera keeps seeing the code for a moment: on three frames in a row, each of which
            // raises the result while the page still scans.
            if (camera != null)
                CloseCamera(result);
            else
                for (int frame = 0; frame < 3 && scanner.IsScanning; frame++)
                    scanner.RaiseScanResult(result);
        }

        static void Tap(Page page, string text)
        {
            Button button = camera == null ? Views(page).OfType<Button>().FirstOrDefault(b => b.Text == text) : null;
            if (button == null)
                Output.WriteLine("no button \"" + text + "\" here, nor a picture file of that name");
            else
                button.SendClicked();
        }

        static void Show(Page page)
        {
            if (alert != null)
            {
                Output.WriteLine("-- alert --");
                Output.WriteLine("button: " + alertButton);
                return;
            }
            if (camera != null)
            {
                Output.WriteLine("-- camera (MobileBarcodeScanner) --");
                Output.WriteLine("camera: give a picture file's path");
                return;
            }
            Output.WriteLine("-- " + page?.GetType().Name + " --");
            foreach (View view in Views(page))
            {
                if (view is Label label && !string.IsNullOrEmpty(label.Text))
                    Output.WriteLine(label.Text);
                else if (view is Entry entry)
                    Output.WriteLine("entry: " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text));
                else if (view is Button button)
                    Output.WriteLine("button: " + button.Text);
                else if (view is Image image)
                    Output.WriteLine("image: " + image.Source + (File.Exists(Path.Combine(AppContext.BaseDirectory, image.Source)) ? "" : " (missing)"));
            }
            if (page is ZXingScannerPage)
                Output.WriteLine("camera: give a picture file's path");
        }

        static IEnumerable<View> Views(Element element)
        {
            if (element == null)
                yield break;
            foreach (View view in element.Views)
            {
                yield return view;
                foreach (View inner in Views(view))
                    yield return inner;
            }
        }
    }
}
