// Stand-in for the Telerik element framework's theming (ThemeResolutionService, RadThemeComponentBase). Themes are this
// stand-in's own plain XML:
//   <Theme Name="..."><Style Class="..." [When="Property" Is="Value"]><Setter Property="..." Value="..." | Image="base64" /></Style></Theme>
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Telerik.WinControls
{
    public static class ThemeResolutionService
    {
        internal const string DefaultThemeName = "ControlDefault";

        private static Dictionary<string, Theme> themes = new Dictionary<string, Theme>();

        /// <summary>
        /// The storageType argument is ignored in this stub, which always looks the name up among
        /// the embedded resources of the loaded non-dynamic assemblies, registers the first match
        /// and does nothing when none holds it; Telerik instead reads the theme from a file path
        /// when the storage type is File.
        /// </summary>
        public static void RegisterThemeFromStorage(ThemeStorageType storageType, string resourceName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || Array.IndexOf(assembly.GetManifestResourceNames(), resourceName) < 0)
                {
                    continue;
                }
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                {
                    Register(stream);
                }
                return;
            }
        }

        public static void LoadPackageResource(Assembly assembly, string resourceName)
        {
            using (Stream stream = TelerikHelper.GetStreamFromResource(assembly, resourceName))
            {
                if (stream != null)
                {
                    Register(stream);
                }
            }
        }

        private static void Register(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);
            Theme theme = new Theme();
            foreach (XmlElement styleNode in document.DocumentElement.SelectNodes("Style"))
            {
                Style style = new Style();
                style.Class = styleNode.GetAttribute("Class");
                style.When = styleNode.HasAttribute("When") ? styleNode.GetAttribute("When") : null;
                style.Is = styleNode.GetAttribute("Is");
                foreach (XmlElement setterNode in styleNode.SelectNodes("Setter"))
                {
                    Setter setter = new Setter();
                    setter.Property = setterNode.GetAttribute("Property");
                    setter.Value = setterNode.GetAttribute("Value");
                    setter.Image = setterNode.HasAttribute("Image") ? setterNode.GetAttribute("Image") : null;
                    style.Setters.Add(setter);
                }
                theme.Styles.Add(style);
            }
            lock (themes)
            {
                themes[document.DocumentElement.GetAttribute("Name")] = theme;
            }
        }

        private static Theme GetTheme(string name)
        {
            Theme theme;
            lock (themes)
            {
                themes.TryGetValue(name ?? string.Empty, out theme);
            }
            return theme;
        }

        // ControlDefault first, then the named theme, to the element and everything under it.
        internal static void ApplyTheme(RadElement element, string themeName)
        {
            Theme defaultTheme = GetTheme(DefaultThemeName);
            Theme named = GetTheme(themeName);
            ApplyTree(element, defaultTheme);
            if (named != defaultTheme)
            {
                ApplyTree(element, named);
            }
        }

        // When a style of the element's class has a condition on the changed property, the element's styles are applied
        // again, so that those whose condition no longer holds give way to the others.
        internal static void ApplyConditionalStyles(RadElement element, string themeName, string propertyName)
        {
            Theme defaultTheme = GetTheme(DefaultThemeName);
            Theme named = GetTheme(themeName);
            if (ReadsProperty(element, defaultTheme, propertyName) || ReadsProperty(element, named, propertyName))
            {
                Apply(element, defaultTheme);
                if (named != defaultTheme)
                {
                    Apply(element, named);
                }
            }
        }

        private static bool ReadsProperty(RadElement element, Theme theme, string propertyName)
        {
            if (theme != null)
            {
                foreach (Style style in theme.Styles)
                {
                    if (style.When == propertyName && MatchesClass(element, style.Class))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void ApplyTree(RadElement element, Theme theme)
        {
            if (theme == null)
            {
                return;
            }
            Apply(element, theme);
            foreach (RadElement child in new List<RadElement>(element.Children))
            {
                ApplyTree(child, theme);
            }
        }

        private static void Apply(RadElement element, Theme theme)
        {
            if (theme == null)
            {
                return;
            }
            foreach (Style style in theme.Styles)
            {
                if (!MatchesClass(element, style.Class))
                {
                    continue;
                }
                if (style.When != null)
                {
                    object current = GetPropertyValue(element, style.When);
                    if (current == null || !string.Equals(Convert.ToString(current, CultureInfo.InvariantCulture), style.Is, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                foreach (Setter setter in style.Setters)
                {
                    setter.ApplyTo(element);
                }
            }
        }

        // The element's Class, or when it has none, the name of its type or of a base type.
        private static bool MatchesClass(RadElement element, string className)
        {
            if (element.Class != null)
            {
                return element.Class == className;
            }
            for (Type type = element.GetType(); type != null; type = type.BaseType)
            {
                if (type.Name == className)
                {
                    return true;
                }
            }
            return false;
        }

        private static PropertyInfo FindClrProperty(RadElement element, string name)
        {
            foreach (PropertyInfo property in element.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.Name == name && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        private static object GetPropertyValue(RadElement element, string name)
        {
            RadProperty radProperty = RadProperty.Find(element.GetType(), name, false);
            if (radProperty != null)
            {
                return element.GetValue(radProperty);
            }
            PropertyInfo property = FindClrProperty(element, name);
            if (property != null && property.CanRead)
            {
                return property.GetValue(element, null);
            }
            radProperty = RadProperty.Find(element.GetType(), name, true);
            return radProperty != null ? element.GetValue(radProperty) : null;
        }

        private class Theme
        {
            public List<Style> Styles = new List<Style>();
        }

        private class Style
        {
            public string Class;
            public string When;
            public string Is;
            public List<Setter> Setters = new List<Setter>();
        }

        private class Setter
        {
            public string Property;
            public string Value;
            public string Image;
            private Type convertedType;
            private object converted;

            public void ApplyTo(RadElement element)
            {
                RadProperty radProperty = RadProperty.Find(element.GetType(), this.Property, false);
                PropertyInfo clrProperty = radProperty == null ? FindClrProperty(element, this.Property) : null;
                if (radProperty == null && clrProperty == null)
                {
                    radProperty = RadProperty.Find(element.GetType(), this.Property, true);
                }
                Type type = radProperty != null ? radProperty.PropertyType : (clrProperty != null && clrProperty.CanWrite ? clrProperty.PropertyType : null);
                if (type == null)
                {
                    return;
                }
                object value = this.Convert(type);
                if (radProperty != null)
                {
                    element.SetValue(radProperty, value);
                }
                else
                {
                    clrProperty.SetValue(element, value, null);
                }
            }

            private object Convert(Type type)
            {
                if (this.convertedType != type)
                {
                    if (this.Image != null)
                    {
                        this.converted = System.Drawing.Image.FromStream(new MemoryStream(System.Convert.FromBase64String(this.Image)));
                    }
                    else if (type == typeof(Color))
                    {
                        this.converted = ColorTranslator.FromHtml(this.Value);
                    }
                    else
                    {
                        this.converted = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(this.Value);
                    }
                    this.convertedType = type;
                }
                return this.converted;
            }
        }
    }

    /// <summary>
    /// This stub's class has no members, unlike Telerik's base class for theme components, which
    /// declares the theme's name and the method that loads the theme.
    /// </summary>
    public class RadThemeComponentBase : Component
    {
    }
}
