/*
 * Holds the display strings for the docking context menu, each starting with an English default.
 * Every setter goes through SetText, which stores the value and raises PropertyChanged with the
 * property's name only when the value differs. A listener can therefore refresh just the item that
 * changed.
 */
using System.ComponentModel;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The texts of the DockContextMenu items; DockContextMenu follows their changes.
    /// </summary>
    public class ContextMenuLocalizationSettings : INotifyPropertyChanged
    {
        private string closeText = "Close";
        private string closeAllText = "Close All But This";
        private string floatingText = "Floating";
        private string dockableText = "Dockable";
        private string tabbedDocumentText = "Tabbed Document";
        private string autoHideText = "Auto Hide";
        private string hideText = "Hide";
        private string horizontalTabGroupText = "New Horizontal Tab Group";
        private string verticalTabGroupText = "New Vertical Tab Group";
        private string moveToPreviousText = "Move to Previous Tab Group";
        private string moveToNextText = "Move to Next Tab Group";
        private string cancelText = "Cancel";

        /// <summary>
        /// Raised once for each real change, carrying the name of the property that changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string CloseText
        {
            get { return this.closeText; }
            set { this.SetText(ref this.closeText, value, "CloseText"); }
        }

        public string CloseAllText
        {
            get { return this.closeAllText; }
            set { this.SetText(ref this.closeAllText, value, "CloseAllText"); }
        }

        public string FloatingText
        {
            get { return this.floatingText; }
            set { this.SetText(ref this.floatingText, value, "FloatingText"); }
        }

        public string DockableText
        {
            get { return this.dockableText; }
            set { this.SetText(ref this.dockableText, value, "DockableText"); }
        }

        public string TabbedDocumentText
        {
            get { return this.tabbedDocumentText; }
            set { this.SetText(ref this.tabbedDocumentText, value, "TabbedDocumentText"); }
        }

        public string AutoHideText
        {
            get { return this.autoHideText; }
            set { this.SetText(ref this.autoHideText, value, "AutoHideText"); }
        }

        public string HideText
        {
            get { return this.hideText; }
            set { this.SetText(ref this.hideText, value, "HideText"); }
        }

        public string HorizontalTabGroupText
        {
            get { return this.horizontalTabGroupText; }
            set { this.SetText(ref this.horizontalTabGroupText, value, "HorizontalTabGroupText"); }
        }

        public string VerticalTabGroupText
        {
            get { return this.verticalTabGroupText; }
            set { this.SetText(ref this.verticalTabGroupText, value, "VerticalTabGroupText"); }
        }

        public string MoveToPreviousText
        {
            get { return this.moveToPreviousText; }
            set { this.SetText(ref this.moveToPreviousText, value, "MoveToPreviousText"); }
        }

        public string MoveToNextText
        {
            get { return this.moveToNextText; }
            set { this.SetText(ref this.moveToNextText, value, "MoveToNextText"); }
        }

        public string CancelText
        {
            get { return this.cancelText; }
            set { this.SetText(ref this.cancelText, value, "CancelText"); }
        }

        /// <summary>
        /// field is passed by ref so that one helper can update any backing field. For example,
        /// setting CloseText to "Close" again does nothing, while setting it to "Shut" stores the
        /// text and raises PropertyChanged with "CloseText".
        /// </summary>
        private void SetText(ref string field, string value, string propertyName)
        {
            // String != compares contents, so an equal string raises nothing; null is accepted and
            // counts as a change from any non-null text.
            if (field != value)
            {
                field = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
