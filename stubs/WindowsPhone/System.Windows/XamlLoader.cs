// Stand-in for Silverlight's XAML parser behind Application.LoadComponent: builds the tree by reflection.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    internal sealed class XamlLoader
    {
        internal static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly string[] s_DefaultNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation"
        };

        private readonly object m_Root;

        private XamlLoader(object root)
        {
            m_Root = root;
        }

        // "/Assembly;component/File.xaml": the XAML embedded in that assembly under its file name.
        internal static void Load(object component, Uri resourceLocator)
        {
            string strPath = resourceLocator.OriginalString.TrimStart('/');
            int nPos = strPath.IndexOf(";component/", StringComparison.Ordinal);
            Assembly assembly = FindAssembly(component.GetType().Assembly, strPath.Substring(0, nPos));
            using (Stream stream = assembly.GetManifestResourceStream(Path.GetFileName(strPath)))
            {
                new XamlLoader(component).Apply(component, XElement.Load(stream));
            }
        }

        // An assembly by name, loaded beside the given one (in the app's load context).
        internal static Assembly FindAssembly(Assembly beside, string strName)
        {
            if (beside.GetName().Name == strName)
            {
                return beside;
            }
            AssemblyLoadContext context = AssemblyLoadContext.GetLoadContext(beside) ?? AssemblyLoadContext.Default;
            return context.LoadFromAssemblyName(new AssemblyName(strName));
        }

        private void Apply(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                SetAttribute(target, attribute);
            }
            // Only child elements are read: text content such as <TextBlock>Hello</TextBlock> is
            // dropped, whereas Silverlight's parser hands it to the type's content property.
            foreach (XElement child in element.Elements())
            {
                string strName = child.Name.LocalName;
                int nDot = strName.IndexOf('.');
                if (nDot < 0)
                {
                    AddChild(target, Create(child));
                    continue;
                }
                // Property element: Grid.RowDefinitions, Application.ApplicationLifetimeObjects, VisualStateManager.VisualStateGroups
                string strProperty = strName.Substring(nDot + 1);
                PropertyInfo property = target.GetType().GetProperty(strProperty);
                object holder;
                if (property != null)
                {
                    holder = property.GetValue(target);
                }
                else
                {
                    Type owner = ResolveType(child.Name.NamespaceName, strName.Substring(0, nDot));
                    holder = owner.GetMethod("Get" + strProperty).Invoke(null, new object[] { target });
                }
                foreach (XElement item in child.Elements())
                {
                    object value = Create(item);
                    if (holder is IList)
                    {
                        ((IList)holder).Add(value);
                    }
                    else
                    {
                        property.SetValue(target, value);
                    }
                }
            }
        }

        private object Create(XElement element)
        {
            object instance = Activator.CreateInstance(ResolveType(element.Name.NamespaceName, element.Name.LocalName));
            Apply(instance, element);
            return instance;
        }

        private static void AddChild(object parent, object child)
        {
            // Children, States or Content stand in for the content property; Silverlight reads the
            // type's ContentPropertyAttribute instead, so types whose content is Items, Inlines or
            // Setters throw here.
            foreach (string strName in new string[] { "Children", "States", "Content" })
            {
                PropertyInfo property = parent.GetType().GetProperty(strName);
                if (property == null)
                {
                    continue;
                }
                if (property.CanWrite)
                {
                    property.SetValue(parent, child);
                }
                else
                {
                    ((IList)property.GetValue(parent)).Add(child);
                }
                return;
            }
            throw new InvalidOperationException(parent.GetType().Name + " takes no child element");
        }

        private void SetAttribute(object target, XAttribute attribute)
        {
            if (attribute.IsNamespaceDeclaration || attribute.Name == XamlNamespace + "Class")
            {
                return;
            }
            string strName = attribute.Name.LocalName;
            if (attribute.Name == XamlNamespace + "Name" || (strName == "Name" && attribute.Name.Namespace == XNamespace.None))
            {
                target.GetType().GetProperty("Name").SetValue(target, attribute.Value);
                if (m_Root is FrameworkElement)
                {
                    ((FrameworkElement)m_Root).m_NameScope[attribute.Value] = target;
                }
                return;
            }
            int nDot = strName.IndexOf('.');
            if (nDot > 0)
            {
                // Attached property: Canvas.Left, Grid.Row, shell:SystemTray.IsVisible
                string strNamespace = attribute.Name.Namespace == XNamespace.None ? PresentationNamespace : attribute.Name.NamespaceName;
                Type owner = ResolveType(strNamespace, strName.Substring(0, nDot));
                MethodInfo setter = owner.GetMethod("Set" + strName.Substring(nDot + 1));
                setter.Invoke(null, new object[] { target, Convert(attribute.Value, setter.GetParameters()[1].ParameterType) });
                return;
            }
            // x:Key, x:Uid, design-time d: attributes and mc:Ignorable reach the event and
            // property lookups below and throw, where Silverlight's parser honours or skips them.
            EventInfo eventInfo = target.GetType().GetEvent(strName);
            if (eventInfo != null)
            {
                MethodInfo handler = m_Root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, m_Root, handler));
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(strName);
            if (property == null)
            {
                throw new InvalidOperationException(target.GetType().Name + " has no member " + strName);
            }
            property.SetValue(target, Convert(attribute.Value, property.PropertyType));
        }

        private object Convert(string strValue, Type type)
        {
            // {StaticResource} is the only markup extension handled, and it is looked up in the
            // root's resources and then the application's. Silverlight walks every enclosing
            // element's resources, and {Binding ...} or {TemplateBinding ...} arrive here as plain
            // strings.
            if (strValue.StartsWith("{StaticResource ", StringComparison.Ordinal))
            {
                string strKey = strValue.Substring(16).TrimEnd('}').Trim();
                FrameworkElement root = m_Root as FrameworkElement;
                return root != null ? root.Resources[strKey] : Application.Current.Resources[strKey];
            }
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                return Enum.Parse(underlying, strValue);
            }
            if (underlying == typeof(double))
            {
                return strValue == "Auto" ? double.NaN : double.Parse(strValue, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(int) || underlying == typeof(bool))
            {
                return System.Convert.ChangeType(strValue, underlying, CultureInfo.InvariantCulture);
            }
            if (underlying == typeof(Thickness))
            {
                // One or four values only: "12,6" throws IndexOutOfRangeException, while
                // Silverlight reads two values as left/right and top/bottom.
                double[] parts = strValue.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return parts.Length == 1 ? new Thickness(parts[0], parts[0], parts[0], parts[0]) : new Thickness(parts[0], parts[1], parts[2], parts[3]);
            }
            if (underlying == typeof(GridLength))
            {
                if (strValue == "Auto")
                {
                    return new GridLength(1, GridUnitType.Auto);
                }
                if (strValue.EndsWith("*", StringComparison.Ordinal))
                {
                    return new GridLength(strValue == "*" ? 1 : double.Parse(strValue.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                }
                return new GridLength(double.Parse(strValue, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            }
            if (underlying == typeof(Brush))
            {
                return new SolidColorBrush(ParseColor(strValue));
            }
            if (underlying == typeof(FontFamily))
            {
                return new FontFamily(strValue);
            }
            if (underlying == typeof(Uri))
            {
                return new Uri(strValue, UriKind.RelativeOrAbsolute);
            }
            return strValue;
        }

        private static Color ParseColor(string strValue)
        {
            // Only these three names are known; any other named color such as Red fails in
            // uint.Parse with FormatException, while Silverlight accepts all its named colors.
            switch (strValue)
            {
                case "Transparent": return Color.FromArgb(0, 0xFF, 0xFF, 0xFF);
                case "White": return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);
                case "Black": return Color.FromArgb(0xFF, 0, 0, 0);
            }
            uint nArgb = uint.Parse(strValue.TrimStart('#'), NumberStyles.HexNumber);
            if (strValue.Length == 7)
            {
                nArgb |= 0xFF000000;
            }
            return Color.FromArgb((byte)(nArgb >> 24), (byte)(nArgb >> 16), (byte)(nArgb >> 8), (byte)nArgb);
        }

        // The default namespace maps to the System.Windows namespaces, clr-namespace:X;assembly=Y to X.
        private Type ResolveType(string strNamespace, string strName)
        {
            if (strNamespace == PresentationNamespace)
            {
                foreach (string strCandidate in s_DefaultNamespaces)
                {
                    Type type = typeof(XamlLoader).Assembly.GetType(strCandidate + "." + strName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            else if (strNamespace.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string[] parts = strNamespace.Substring(14).Split(';');
                Assembly assembly = parts.Length > 1 ? FindAssembly(m_Root.GetType().Assembly, parts[1].Substring(parts[1].IndexOf('=') + 1)) : m_Root.GetType().Assembly;
                Type type = assembly.GetType(parts[0] + "." + strName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidOperationException("Unknown XAML type " + strNamespace + ":" + strName);
        }
    }
}
