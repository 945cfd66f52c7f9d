// Stand-in for the Telerik element framework's theme design-time types (design-time data, style builder infos, the designer
// service): only the members the docking files call; the theme designer itself is a host program and is not rebuilt.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Telerik.WinControls.Themes.Design
{
    public abstract class RadControlDesignTimeData
    {
        protected RadControlDesignTimeData()
        {
        }

        protected RadControlDesignTimeData(string name)
        {
        }

        public abstract ControlStyleBuilderInfoList GetThemeDesignedControls(Control previewSurface);
    }

    public class ControlStyleBuilderInfo
    {
        public ControlStyleBuilderInfo(Control control, RadElement element)
        {
        }
    }

    public class ControlStyleBuilderInfoList : List<ControlStyleBuilderInfo>
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RadThemeDesignerDataAttribute : Attribute
    {
        public RadThemeDesignerDataAttribute(Type designTimeDataType)
        {
        }
    }

    public interface IThemeBuilder
    {
        void InitializeThemeDesignerForControl(RadControl control);

        DialogResult ShowDialog();
    }

    public static class ThemeDesignerService
    {
        public static IThemeBuilder CreateDesignerInstance()
        {
            return new PreviewThemeBuilder();
        }

        // Shows the given control in a plain dialog.
        private class PreviewThemeBuilder : IThemeBuilder
        {
            private RadControl control;

            public void InitializeThemeDesignerForControl(RadControl control)
            {
                this.control = control;
            }

            public DialogResult ShowDialog()
            {
                using (Form form = new Form())
                {
                    form.Text = "Theme preview";
                    form.ClientSize = this.control.Size;
                    Control oldParent = this.control.Parent;
                    form.Controls.Add(this.control);
                    DialogResult result = form.ShowDialog();
                    form.Controls.Remove(this.control);
                    if (oldParent != null)
                    {
                        oldParent.Controls.Add(this.control);
                    }
                    return result;
                }
            }
        }
    }
}
