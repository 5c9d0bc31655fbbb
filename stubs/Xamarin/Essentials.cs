// Stands in for Xamarin.Essentials: Browser.OpenAsync and MainThread. The phone's browser here records and prints
// the address that it is asked to open; like a phone with no app for other schemes, it opens http and https only.
// It comes to the front after the phone's line during which it was opened (Phone).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Platform;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static readonly List<Uri> Opened = new List<Uri>();

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new InvalidOperationException("No Activity found to handle Intent { act=android.intent.action.VIEW dat=" + uri + " }");
            Opened.Add(uri);
            Phone.Output.WriteLine("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class MainThread
    {
        // Everything here runs on the one thread that reads the phone's input, the main thread; there Essentials
        // runs the action at once.
        public static void BeginInvokeOnMainThread(Action action)
        {
            action();
        }
    }
}
