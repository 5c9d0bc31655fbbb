// Stands in for Xamarin.Forms (the Xamarin.Forms.Core assembly): the application, pages, views and layouts that
// the phone app uses, Color, Device and DependencyService. Views only keep what they are given: nothing is laid
// out or drawn; Xamarin.Forms.Platform.Phone shows a page as text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms.Platform;

namespace Xamarin.Forms
{
    /// <summary>
    /// Keeps what the app and the XAML loader give each view and hands it back; Element.Views and
    /// AddView form the child tree that the loader fills and Phone walks to print a page and find
    /// its buttons.
    /// </summary>
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }

    public class Element
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        internal virtual IEnumerable<View> Views => Array.Empty<View>();

        internal virtual void AddView(View view)
        {
            throw new InvalidOperationException(GetType().Name + " takes no child view");
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            return element.Names.TryGetValue(name, out object found) ? (T)found : default;
        }
    }

    public class VisualElement : Element
    {
        /// <summary>
        /// Left unset, this is all zeros, where Xamarin.Forms gives Color.Default.
        /// </summary>
        public Color BackgroundColor { get; set; }
        public double HeightRequest { get; set; } = -1;
    }

    public class View : VisualElement
    {
        internal int Row;
        internal int Column;
    }

    public class Application : Element
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage { get; set; }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void SendStart() => OnStart();

        internal void SendSleep() => OnSleep();

        internal void SendResume() => OnResume();
    }

    public class Page : VisualElement
    {
        // Done when the user taps the alert's button (Phone: the next line).
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Phone.Output.WriteLine("alert: " + title + ": " + message + " [" + cancel + "]");
            return Phone.OpenAlert(cancel);
        }
    }

    public class ContentPage : Page
    {
        public View Content { get; set; }

        internal override IEnumerable<View> Views => Content == null ? Array.Empty<View>() : new[] { Content };

        internal override void AddView(View view) => Content = view;
    }

    public class ContentView : View
    {
        public View Content { get; set; }

        internal override IEnumerable<View> Views => Content == null ? Array.Empty<View>() : new[] { Content };

        internal override void AddView(View view) => Content = view;
    }

    public class Frame : ContentView
    {
    }

    public class Layout : View
    {
    }

    public class StackLayout : Layout
    {
        public IList<View> Children { get; } = new List<View>();

        internal override IEnumerable<View> Views => Children;

        internal override void AddView(View view) => Children.Add(view);
    }

    public class Grid : Layout
    {
        public GridChildren Children { get; } = new GridChildren();

        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();

        internal override IEnumerable<View> Views => Children;

        internal override void AddView(View view) => Children.Add(view);

        public static void SetRow(View view, int row) => view.Row = row;

        public static void SetColumn(View view, int column) => view.Column = column;
    }

    public class GridChildren : Collection<View>
    {
        public void Add(View view, int left, int top)
        {
            Grid.SetColumn(view, left);
            Grid.SetRow(view, top);
            Add(view);
        }
    }

    public class RowDefinitionCollection : Collection<RowDefinition>
    {
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public enum GridUnitType
    {
        Absolute,
        Star,
        Auto
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static implicit operator GridLength(double value) => new GridLength(value, GridUnitType.Absolute);

        // What XAML's "30", "*", "2*" and "Auto" mean.
        internal static GridLength Parse(string text)
        {
            if (text == "Auto")
                return new GridLength(1, GridUnitType.Auto);
            if (text.EndsWith("*"))
                return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public enum TextAlignment
    {
        Start,
        Center,
        End
    }

    public enum NamedSize
    {
        Default,
        Title
    }

    public static class Device
    {
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            // Fixed sizes here; Xamarin.Forms gives sizes that depend on the platform and device.
            return size == NamedSize.Title ? 24 : 14;
        }
    }

    public struct Color
    {
        public Color(double r, double g, double b, double a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        /// <summary>
        /// Only these two named colors exist here, so XAML can name no other.
        /// </summary>
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Red = new Color(1, 0, 0);

        // "#RRGGBB" or "#AARRGGBB".
        public static Color FromHex(string hex)
        {
            // Xamarin.Forms also reads the short forms "#RGB" and "#ARGB", which give other colors
            // here.
            uint v = uint.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            double a = hex.Length > 7 ? (v >> 24) / 255.0 : 1;
            return new Color(((v >> 16) & 255) / 255.0, ((v >> 8) & 255) / 255.0, (v & 255) / 255.0, a);
        }
    }

    public class Label : View
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public Color TextColor { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }

        public event EventHandler Clicked;

        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : View
    {
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class BoxView : View
    {
        public Color Color { get; set; }
    }

    public class Image : View
    {
        // Xamarin.Forms has an ImageSource here; the file name that XAML gives is all that is kept.
        public string Source { get; set; }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            types[typeof(T)] = typeof(TImpl);
            instances.Remove(typeof(T));
        }

        // One instance for the whole app, as DependencyFetchTarget.GlobalInstance gives.
        public static T Get<T>() where T : class
        {
            // Only types given to Register are found: the [assembly: Dependency] attributes that
            // Xamarin.Forms also scans are not read here.
            if (!instances.TryGetValue(typeof(T), out object instance) && types.TryGetValue(typeof(T), out Type type))
                instances[typeof(T)] = instance = Activator.CreateInstance(type);
            return (T)instance;
        }
    }
}
