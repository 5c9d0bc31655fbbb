// Stands in for Xamarin.Forms.Xaml: [XamlCompilation] and the loading of a page's .xaml at run time, which the
// InitializeComponent that Xamarin.targets makes from the .xaml calls. The .xaml is the one embedded in the
// calling type's assembly whose x:Class names that type. Loading makes the views, sets the properties that the
// views here have (layout ones such as Margin or Padding are not kept: nothing is laid out), records the
// x:Name ones and joins events (Clicked) to the page's handler methods.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        // Here the .xaml is always read at run time, whatever the option says.
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public static class Extensions
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            Element root = (Element)(object)view;
            Fill(root, FindXaml(callingType), root, callingType);
            return view;
        }

        static XElement FindXaml(Type type)
        {
            foreach (string name in type.Assembly.GetManifestResourceNames())
            {
                if (!name.EndsWith(".xaml", StringComparison.Ordinal))
                    continue;
                using (Stream stream = type.Assembly.GetManifestResourceStream(name))
                {
                    XElement xaml = XElement.Load(stream);
                    if ((string)xaml.Attribute(X + "Class") == type.FullName)
                        return xaml;
                }
            }
            throw new InvalidOperationException("No embedded .xaml has x:Class=\"" + type.FullName + "\"");
        }

        static void Fill(object target, XElement xml, Element root, Type rootType)
        {
            foreach (XAttribute attribute in xml.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                    root.Names[attribute.Value] = target;
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X)
                    continue;
                int dot = name.IndexOf('.');
                EventInfo ev = target.GetType().GetEvent(name);
                PropertyInfo property = target.GetType().GetProperty(name);
                if (dot > 0)
                {
                    // an attached property: Grid.Row="1"
                    MethodInfo set = TypeOf(name.Substring(0, dot)).GetMethod("Set" + name.Substring(dot + 1));
                    set?.Invoke(null, new[] { target, Convert(attribute.Value, set.GetParameters()[1].ParameterType) });
                }
                else if (ev != null)
                {
                    MethodInfo handler = rootType.GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(target, handler.CreateDelegate(ev.EventHandlerType, root));
                }
                else if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }
            foreach (XElement child in xml.Elements())
            {
                string name = child.Name.LocalName;
                int dot = name.IndexOf('.');
                if (dot > 0)
                {
                    // a property element: <Grid.RowDefinitions>
                    IList list = (IList)target.GetType().GetProperty(name.Substring(dot + 1)).GetValue(target);
                    foreach (XElement item in child.Elements())
                        list.Add(Create(item, root, rootType));
                }
                else
                {
                    ((Element)target).AddView((View)Create(child, root, rootType));
                }
            }
        }

        static object Create(XElement xml, Element root, Type rootType)
        {
            object made = Activator.CreateInstance(TypeOf(xml.Name.LocalName));
            Fill(made, xml, root, rootType);
            return made;
        }

        static Type TypeOf(string name) => typeof(Element).Assembly.GetType("Xamarin.Forms." + name, true);

        static object Convert(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(Color))
                return text.StartsWith("#") ? Color.FromHex(text) : typeof(Color).GetField(text).GetValue(null);
            if (type == typeof(GridLength))
                return GridLength.Parse(text);
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
