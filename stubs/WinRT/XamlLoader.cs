// Stand-in for the Windows API's XAML loading (what Application.LoadComponent does for generated code), not the real
// XAML parser: reads a view's .xaml from the install folder, builds its elements, sets their attributes, names and
// Click handlers, and assigns the component's fields of the same names.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Load(object component, Uri resourceLocator)
        {
            var path = global::System.IO.Path.Combine(Windows.ApplicationModel.Package.InstallPath,
                Uri.UnescapeDataString(resourceLocator.AbsolutePath).TrimStart('/'));
            Apply(component, XDocument.Load(path).Root, component);
        }

        static void Apply(object target, XElement element, object component)
        {
            var type = target.GetType();
            // Attached properties such as Grid.Row are only stored under their full name, as an
            // int when the value parses, and are not applied as in Windows.
            foreach (var a in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = a.Name.LocalName;
                if (a.Name.Namespace == X)
                {
                    if (name == "Name") Name(target, a.Value, component);
                }
                else if (a.Name.Namespace != XNamespace.None) { }
                else if (name.Contains('.'))
                    ((DependencyObject)target).Attached[name] = int.TryParse(a.Value, out int n) ? n : (object)a.Value;
                else if (type.GetEvent(name) is EventInfo ev)
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, a.Value));
                else
                {
                    // A property the type lacks leaves p null, so the load throws
                    // NullReferenceException here; the XAML parser of Windows reports a parse
                    // error.
                    var p = type.GetProperty(name);
                    p.SetValue(target, Convert(a.Value, p.PropertyType));
                    if (name == "Name") Name(target, a.Value, component);
                }
            }
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    var list = (IList)type.GetProperty(name.Substring(name.IndexOf('.') + 1)).GetValue(target);
                    foreach (var item in child.Elements()) list.Add(Create(item, component));
                }
                else Add(target, Create(child, component));
            }
        }

        static object Create(XElement element, object component)
        {
            var type = typeof(XamlLoader).Assembly.GetExportedTypes()
                .First(t => t.Name == element.Name.LocalName && t.Namespace.StartsWith("Windows.UI.Xaml"));
            var item = Activator.CreateInstance(type);
            Apply(item, element, component);
            return item;
        }

        static void Add(object parent, object child)
        {
            switch (parent)
            {
                case Panel p: p.Children.Add((UIElement)child); break;
                case TextBlock t: t.Inlines.Add((Run)child); break;
                case UserControl u: u.Content = (UIElement)child; break;
                case ContentControl c: c.Content = child; break;
                default: throw new NotSupportedException(parent.GetType().Name + " takes no content.");
            }
        }

        static void Name(object target, string name, object component)
        {
            if (target is FrameworkElement fe) fe.Name = name;
            if (target is Run r) r.Name = name;
            component.GetType().GetField(name, Members)?.SetValue(component, target);
        }

        static object Convert(string text, Type type)
        {
            var c = CultureInfo.InvariantCulture;
            if (type == typeof(double)) return text == "Auto" ? double.NaN : double.Parse(text, c);
            if (type == typeof(int)) return int.Parse(text, c);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Thickness))
            {
                var v = text.Split(',').Select(s => double.Parse(s, c)).ToArray();
                return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Brush))
            {
                // Only #RRGGBB or #AARRGGBB hex is read here; a named color such as Red fails to
                // parse, while Windows XAML accepts it.
                var argb = uint.Parse(text.TrimStart('#'), NumberStyles.HexNumber, c) | (text.Length == 7 ? 0xFF000000u : 0);
                return new SolidColorBrush(Windows.UI.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            }
            if (type == typeof(GridLength))
                return text == "Auto" ? new GridLength { IsAuto = true }
                    : text.EndsWith("*") ? new GridLength { IsStar = true, Value = text == "*" ? 1 : double.Parse(text.TrimEnd('*'), c) }
                    : new GridLength { Value = double.Parse(text, c) };
            return text;
        }
    }
}
