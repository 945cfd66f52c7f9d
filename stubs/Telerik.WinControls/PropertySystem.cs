// Stand-in for the Telerik element framework's property system (RadProperty, metadata, change args): only the members the docking files call.
using System;
using System.Collections.Generic;

namespace Telerik.WinControls
{
    [Flags]
    public enum ElementPropertyOptions
    {
        AffectsDisplay = 1
    }

    public class RadElementPropertyMetadata
    {
        internal object DefaultValue;

        public RadElementPropertyMetadata(object defaultValue, ElementPropertyOptions opts)
        {
            this.DefaultValue = defaultValue;
        }
    }

    public class RadProperty
    {
        private static List<RadProperty> registered = new List<RadProperty>();

        internal string Name;
        internal Type PropertyType;
        internal Type OwnerType;
        internal RadElementPropertyMetadata Metadata;

        private RadProperty()
        {
        }

        public static RadProperty Register(string name, Type propType, Type ownerType, RadElementPropertyMetadata md)
        {
            RadProperty property = new RadProperty();
            property.Name = name;
            property.PropertyType = propType;
            property.OwnerType = ownerType;
            property.Metadata = md;
            registered.Add(property);
            return property;
        }

        // A property registered for the type or a base type, else any property of that name.
        internal static RadProperty Find(Type elementType, string name, bool anyOwner)
        {
            foreach (RadProperty property in registered)
            {
                if (property.Name == name && (property.OwnerType.IsAssignableFrom(elementType) || anyOwner))
                {
                    return property;
                }
            }
            return null;
        }
    }

    public class RadPropertyChangedEventArgs : EventArgs
    {
        private RadProperty property;
        private object newValue;

        internal RadPropertyChangedEventArgs(RadProperty property, object newValue)
        {
            this.property = property;
            this.newValue = newValue;
        }

        public RadProperty Property
        {
            get { return this.property; }
        }

        public object NewValue
        {
            get { return this.newValue; }
        }
    }
}
