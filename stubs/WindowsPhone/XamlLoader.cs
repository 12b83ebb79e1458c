// Stand-in for the Windows Phone 8 runtime's XAML parser: builds an object tree of the stand-in's
// types from the XAML that zMWebBrowser8 embeds. Attributes only for looks are passed over.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static XElement Read(Assembly assembly, string fileName)
        {
            Stream stream = assembly.GetManifestResourceStream(fileName);
            if (stream == null)
            {
                return null;
            }
            using (stream)
            {
                return XElement.Load(stream);
            }
        }

        internal static Type ClassOf(Assembly assembly, XElement root)
        {
            return assembly.GetType(root.Attribute(XName.Get("Class", Xaml)).Value);
        }

        internal static void Load(object component, XElement root)
        {
            var names = new Dictionary<string, object>();
            Fill(component, root, component, names, null);
            var element = component as FrameworkElement;
            if (element != null)
            {
                element.names = names;
            }
        }

        internal static object Create(XElement element, object component, Dictionary<string, object> names, object item)
        {
            Type type = TypeOf(element.Name);
            if (type == typeof(DataTemplate))
            {
                return new DataTemplate(element.Elements().First());
            }
            object target = Activator.CreateInstance(type);
            Fill(target, element, component, names, item);
            return target;
        }

        private static Type TypeOf(XName name)
        {
            string[] namespaces = name.NamespaceName == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { name.NamespaceName.Split(';')[0].Substring("clr-namespace:".Length) };
            foreach (string ns in namespaces)
            {
                Type type = typeof(XamlLoader).Assembly.GetType(ns + "." + name.LocalName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidOperationException("Unknown XAML element " + name);
        }

        private static void Fill(object target, XElement element, object component, Dictionary<string, object> names, object item)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == Xaml)
                {
                    if (name == "Name")
                    {
                        names[attribute.Value] = target;
                        type.GetProperty("Name")?.SetValue(target, attribute.Value);
                    }
                    continue;
                }
                // The phone's parser applies attached properties such as Grid.Row; attributes with
                // a dot or a namespace prefix are dropped here.
                if (attribute.Name.NamespaceName.Length > 0 || name.Contains('.'))
                {
                    continue;
                }

                EventInfo e = type.GetEvent(name);
                if (e != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, component, handler));
                    continue;
                }

                PropertyInfo property = type.GetProperty(name);
                // An attribute that names no writable property is passed over silently here, where
                // the phone's parser raises a parse error.
                object value = property != null && property.CanWrite ? Value(attribute.Value, property.PropertyType, item) : null;
                if (value != null)
                {
                    property.SetValue(target, value);
                }
            }

            foreach (XElement child in element.Elements())
            {
                string local = child.Name.LocalName;
                if (!local.Contains('.'))
                {
                    AddContent(target, Create(child, component, names, item));
                    continue;
                }

                PropertyInfo property = type.GetProperty(local.Substring(local.IndexOf('.') + 1));
                foreach (XElement value in child.Elements())
                {
                    var list = property.GetValue(target) as IList;
                    if (list != null)
                    {
                        list.Add(Create(value, component, names, item));
                    }
                    else
                    {
                        property.SetValue(target, Create(value, component, names, item));
                    }
                }
            }
        }

        private static void AddContent(object target, object child)
        {
            if (target is Panel)
            {
                ((Panel)target).Children.Add((UIElement)child);
            }
            else if (target is ContentControl)
            {
                ((ContentControl)target).Content = child;
            }
            else if (target is UserControl)
            {
                ((UserControl)target).Content = (UIElement)child;
            }
            else
            {
                ((ApplicationBar)target).Buttons.Add(child);
            }
        }

        /// <summary>
        /// The attribute's text as the property's type; null for a resource the phone doesn't hold.
        /// </summary>
        private static object Value(string text, Type type, object item)
        {
            object resource;
            if (text.StartsWith("{StaticResource "))
            {
                // A key missing from the application's resources gives null here, so the property
                // keeps its default; the phone's parser fails on a StaticResource it cannot
                // resolve.
                Application.Current.Resources.TryGetValue(text.Substring(16).TrimEnd('}').Trim(), out resource);
                return resource;
            }
            if (text.StartsWith("{Binding "))
            {
                // The phone's Binding stays live on the DataContext and can change with it. Here
                // the value is read once from the template's item when the element is built, and
                // later changes to that item are not seen.
                return item.GetType().GetProperty(text.Substring(9).TrimEnd('}').Trim()).GetValue(item);
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            return type == typeof(object) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
