/*
 * Drives the app through the phone stub and returns everything it printed, so each test checks
 * text such as "browser: ..." or "alert: ...". Feed points Phone.Input at the given lines and
 * Phone.Output at a fresh writer, runs the app, and returns the output. Start boots through
 * MainActivity.Main. Show and ScanOnMainPage boot first, then run the app again with a chosen main
 * page. Picture writes QR code bitmaps to temp files that are fed as camera frames. ReadQR builds
 * the expected browser line, and Dispose deletes every picture the test wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Renrozo;
using Renrozo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace RenrozoMobile.Tests
{
    // The app as the phone runs it: its start, then lines for the phone (picture files, buttons' text).
    public class AppTests : IDisposable
    {
        /// <summary>
        /// Holds the temp bitmaps this test instance wrote. xUnit makes a new instance for each
        /// test and disposes it afterwards, so Dispose removes only that test's files.
        /// </summary>
        readonly List<string> pictures = new List<string>();

        static string Feed(Action run, string[] lines)
        {
            var output = new StringWriter();
            // Joining with "\n" makes each string one line the phone reads in order.
            Phone.Input = new StringReader(string.Join("\n", lines));
            Phone.Output = output;
            run();
            return output.ToString();
        }

        /// <summary>
        /// With no lines it only boots the app; Show and ScanOnMainPage call it this way before
        /// they replace the main page.
        /// </summary>
        static string Start(params string[] lines) => Feed(MainActivity.Main, lines);

        // The started app with this page shown.
        static string Show(Page page, params string[] lines)
        {
            Start();
            // Replacing MainPage after the boot swaps out the start page. LoadApplication then
            // runs the app again with the given lines, and only the output of that second run is
            // returned.
            Application.Current.MainPage = page;
            return Feed(() => Phone.LoadApplication(Application.Current), lines);
        }

        static string ReadQR(string host, string request, string store = "12", string register = "3")
        {
            // The device id comes from the app's registered service, so the expected line carries
            // whatever id the app itself sends.
            string device = DependencyService.Get<IMyAppService>().DeviceId();
            // Example: host H, request "login" and the defaults give "browser:
            // H/MainMenu/ReadQR?Param=login^<device id>^12^3".
            return "browser: " + host + "/MainMenu/ReadQR?Param=" + request + "^" + device + "^" + store + "^" + register;
        }

        /// <summary>
        /// Splitting gives one more piece than there are matches: two matches give three pieces,
        /// hence the minus one. Text never found gives 0.
        /// </summary>
        static int Count(string output, string text) => output.Split(text).Length - 1;

        // A QR code picture (24-bit BMP) of the text.
        string Picture(string text)
        {
            // Encodes the text as a 100x100 QR code with a 2-module margin; the pixel data comes
            // back with 4 bytes per pixel.
            var writer = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 100, Height = 100, Margin = 2 } };
            var qr = writer.Write(text);
            // BMP rows are padded to a multiple of 4 bytes. A width of 100 gives 300 bytes,
            // already aligned; a width of 101 gives 303, rounded up to 304.
            int stride = (qr.Width * 3 + 3) & ~3;
            // The 54 bytes are the 14-byte file header plus the 40-byte info header; the padded
            // rows follow.
            var bmp = new byte[54 + stride * qr.Height];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            // These are written as consecutive 4-byte ints from offset 2: file size, reserved,
            // pixel data offset 54, info header size 40, then width and height at offsets 18 and
            // 22.
            int[] header = { bmp.Length, 0, 54, 40, qr.Width, qr.Height };
            for (int i = 0; i < header.Length; i++)
                BitConverter.GetBytes(header[i]).CopyTo(bmp, 2 + 4 * i);
            // Offset 26 holds the plane count 1, and offset 28 holds 24 bits per pixel.
            BitConverter.GetBytes((short)1).CopyTo(bmp, 26);
            BitConverter.GetBytes((short)24).CopyTo(bmp, 28);
            // A positive height means the rows are stored bottom-up, so file row y takes source
            // row Height-1-y. Only the first 3 of each pixel's 4 bytes are copied, which leaves
            // out the alpha byte.
            for (int y = 0; y < qr.Height; y++)
                for (int x = 0; x < qr.Width; x++)
                    Array.Copy(qr.Pixels, ((qr.Height - 1 - y) * qr.Width + x) * 4, bmp, 54 + y * stride + x * 3, 3);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bmp);
            // Recorded so that Dispose deletes the file.
            pictures.Add(path);
            return path;
        }

        public void Dispose()
        {
            pictures.ForEach(File.Delete);
        }

        [Fact]
        public void StartsOnTheScannerPageWithItsOverlay()
        {
            string output = Start();

            Assert.IsType<ZXingScannerPage>(Application.Current.MainPage);
            Assert.Contains("Visual Retail Plus", output);
        }

        // Each login code opens the browser once, though the camera sees it on several frames; back from the
        // browser, the scanner scans again.
        [Fact]
        public void LoginCodeOpensReadQRLogin()
        {
            // The verbatim string keeps the backslash. The expected host is the text before it,
            // and "12_3" splits at the underscore into store and register.
            string login = Picture(@"http://localhost:5000/QRCodes\12_3");
            // Feeding the same picture twice must give exactly two browser lines: one for each
            // picture line fed, not one for each frame the camera decodes.
            string output = Start(login, login);

            Assert.Equal(2, Count(output, ReadQR("http://localhost:5000/QRCodes", "login")));
        }

        [Fact]
        public void PunchCodeShowsThePunchPageWhoseButtonsOpenReadQR()
        {
            // After the punch code, the punch page reads the button lines in order. Cancel then
            // returns to the scanner page as the main page.
            string output = Start(Picture("http://localhost:5000/QRCodes/punch?12_3"), "Punch-In", "Punch-Out", "Cancel");

            Assert.Contains("-- QRPunchPage --", output);
            Assert.Contains(ReadQR("http://localhost:5000/QRCodes", "punchin"), output);
            Assert.Contains(ReadQR("http://localhost:5000/QRCodes", "punchout"), output);
            Assert.IsType<ZXingScannerPage>(Application.Current.MainPage);
        }

        [Fact]
        public void MainPageScanButtonScansThroughTheScanningService()
        {
            // The first line taps the main page's button; the picture line is what the scanning
            // service's camera then reads.
            string output = Show(new MainPage(), "Scan QR Code", Picture(@"http://localhost:5000/QRCodes\12_3"));

            Assert.Contains(@"entry: http://localhost:5000/QRCodes\12_3", output);
            Assert.Contains(ReadQR("http://localhost:5000/QRCodes", "login"), output);
        }

        // Once the alert's OK is tapped, the scanner scans the next code.
        [Fact]
        public void AnAddressThatCannotBeOpenedShowsTheErrorAlert()
        {
            // A code with no scheme cannot be opened, so the alert comes first. The "OK" line
            // dismisses it before the next picture is scanned.
            string output = Start(Picture(@"QRCodes\12_3"), "OK", Picture(@"http://h/QRCodes\12_3"));

            Assert.Contains("alert: Error: Invalid URI", output);
            // Only the second, well-formed address reaches the browser.
            Assert.Equal(1, Count(output, "browser:"));
            Assert.Contains(ReadQR("http://h/QRCodes", "login"), output);
        }

        // Codes without a backslash or an underscore: ignored, and the scanner still scans a good code after them.
        [Theory]
        [InlineData("http://h/QRCodes/12_3")]
        [InlineData(@"http://h/QRCodes\12")]
        [InlineData("http://h/QRCodes/punch?12")]
        public void ScannerPageIgnoresMalformedCodes(string text)
        {
            string output = Start(Picture(text), Picture(@"http://h/QRCodes\12_3"));

            Assert.DoesNotContain("alert:", output);
            Assert.Equal(1, Count(output, "browser:"));
            Assert.Contains(ReadQR("http://h/QRCodes", "login"), output);
            Assert.IsType<ZXingScannerPage>(Application.Current.MainPage);
        }

        // MainPage's parsing rules, with a scanner that gives this text.
        class Scanned : IQrScanningService
        {
            /// <summary>
            /// Static because DependencyService creates the instance itself, so the text has to be
            /// set on the type before the page scans.
            /// </summary>
            public static string Text;

            public Task<string> ScanAsync() => Task.FromResult(Text);
        }

        static string ScanOnMainPage(string text, params string[] lines)
        {
            Start();
            // Registered after the boot, so the MainPage made next scans through this fake instead
            // of the camera.
            DependencyService.Register<IQrScanningService, Scanned>();
            Scanned.Text = text;
            Application.Current.MainPage = new MainPage();
            // The button tap always comes first, so each test here scans once before its own lines
            // are read.
            var all = new List<string> { "Scan QR Code" };
            all.AddRange(lines);
            return Feed(() => Phone.LoadApplication(Application.Current), all.ToArray());
        }

        /// <summary>
        /// A backslash with nothing after it still gives the login line, with an empty store and
        /// register.
        /// </summary>
        [Theory]
        [InlineData(@"http://h/QRCodes\12_3", "12", "3")]
        [InlineData(@"http://h/QRCodes\", "", "")]
        public void MainPageLoginForm(string text, string store, string register)
        {
            string output = ScanOnMainPage(text);

            Assert.Contains(ReadQR("http://h/QRCodes", "login", store, register), output);
            Assert.IsType<MainPage>(Application.Current.MainPage);
        }

        [Fact]
        public void MainPagePunchForm()
        {
            string output = ScanOnMainPage("http://h/QRCodes/punch?12_3", "Punch-In");

            Assert.Contains(ReadQR("http://h/QRCodes", "punchin"), output);
            Assert.IsType<QRPunchPage>(Application.Current.MainPage);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("no address here")]
        [InlineData(@"http://h/QRCodes\12")]
        [InlineData("http://h/QRCodes/punch?12")]
        public void MainPageIgnoresEmptyOrMalformedText(string text)
        {
            string output = ScanOnMainPage(text);

            // Null, empty or malformed text opens nothing and shows no alert, and the main page
            // stays shown.
            Assert.DoesNotContain("browser:", output);
            Assert.DoesNotContain("alert:", output);
            Assert.IsType<MainPage>(Application.Current.MainPage);
        }
    }
}
