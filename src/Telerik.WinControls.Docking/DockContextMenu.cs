/*
 * Builds and drives the right-click menu for one dockable window. The constructor creates a fixed
 * set of named items, stores them in the menus dictionary, adds them to Items and routes every
 * click to one handler. Each time the drop-down opens, the localized texts are refreshed from the
 * window's current DockingManager. All items are then collapsed, and either the document (TDI)
 * subset or the tool-window subset is shown. A click is mapped back to its dictionary key:
 * tab-group and close commands go to the primary DockSite, and the state items raise a
 * docking-state change through the manager. Both dispose paths unhook the click handlers and the
 * localization subscription.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The DockContextMenu
    /// </summary>
    [ToolboxItem(false)]
	public class DockContextMenu : RadDropDownMenu, IDisposable
	{
        #region Fields

        /// <summary>
        /// Contains the mapping between the names and the menu items
        /// </summary>
        private Dictionary<string, RadMenuItemBase> menus = new Dictionary<string, RadMenuItemBase>();

        /// <summary>
        /// The dockable window agains which the context menu works
        /// </summary>
        private IDockable dockable;

        /// <summary>
        /// The tdi context menu mode
        /// </summary>
        private TdiContextMenuMode tdiMode;

        /// <summary>
        /// The docking manager
        /// </summary>
        private DockingManager dockManager;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DockContextMenu"/> class.
        /// 
        /// </summary>
        /// <param name="dockable">
        /// The host window.
        /// </param>
        public DockContextMenu(IDockable dockable)
        {
            // Debug.Assert is only evaluated in debug builds, so in other builds a null dockable
            // is stored as is.
            Debug.Assert((object)dockable != null, "'dockable' is null");
            
            this.dockable = dockable;

            // The items start with the built-in English texts and keep them until a DockingManager
            // is connected on the first opening.
            this.InitializeContextMenu();
        }

        
        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the dock manager.
        /// </summary>
        private void InitDockManager()
        {
            
                // establish localization context
            if ((object)this.dockManager != (object)this.dockable.DockManager)
            {
                // disconnect existing dock manager
                if (this.dockManager != null)
                {
                    // Detaching the previous manager's handler stops its localization changes from
                    // rewriting these items once the window belongs to another manager.
                    this.dockManager.LocalizationSettings.PropertyChanged -= new PropertyChangedEventHandler(LocalizationSettings_PropertyChanged);
                }

                // connect new dock manager
                this.dockManager = this.dockable.DockManager as DockingManager;
                // The "as" cast leaves dockManager null when the window's manager is not a
                // DockingManager; the items then keep their current texts, and the reference
                // comparison above will differ again on the next opening.
                if (this.dockManager != null)
                {
                    // Every localized text is copied at connect time because later edits arrive
                    // only as PropertyChanged notifications; separator entries have no text and
                    // are skipped.
                    this.menus["Close"].Text = this.dockManager.LocalizationSettings.CloseText;
                    this.menus["CloseAll"].Text = this.dockManager.LocalizationSettings.CloseAllText;
                    this.menus["Floating"].Text = this.dockManager.LocalizationSettings.FloatingText;
                    this.menus["Dockable"].Text = this.dockManager.LocalizationSettings.DockableText;
                    this.menus["TabbedDocument"].Text = this.dockManager.LocalizationSettings.TabbedDocumentText;
                    this.menus["AutoHide"].Text = this.dockManager.LocalizationSettings.AutoHideText;
                    this.menus["Hide"].Text = this.dockManager.LocalizationSettings.HideText;
                    this.menus["HorizontalTabGroup"].Text = this.dockManager.LocalizationSettings.HorizontalTabGroupText;
                    this.menus["VerticalTabGroup"].Text = this.dockManager.LocalizationSettings.VerticalTabGroupText;
                    this.menus["MoveToPrevious"].Text = this.dockManager.LocalizationSettings.MoveToPreviousText;
                    this.menus["MoveToNext"].Text = this.dockManager.LocalizationSettings.MoveToNextText;
                    this.menus["Cancel"].Text = this.dockManager.LocalizationSettings.CancelText;

                    // Subscribing after the copy means the handler only needs to react to later
                    // changes, not to the initial values.
                    this.dockManager.LocalizationSettings.PropertyChanged += new PropertyChangedEventHandler(LocalizationSettings_PropertyChanged);
                }
            }

           
        }
       



		#endregion

        #region Properties

        /// <summary>
        /// Gets the theme class name.
        /// </summary>
        public override string ThemeClassName
        {
            get
            {
                // The base drop-down menu's theme class name is returned so this subclass is
                // styled like an ordinary RadDropDownMenu.
                return "Telerik.WinControls.UI.RadDropDownMenu";
            }
            // Assignments are ignored, so the theme class name cannot be changed.
            set { }
        }

        /// <summary>
        /// Gets or sets the tabbed document context menu mode
        /// </summary>
        public TdiContextMenuMode TdiContextMenuMode
        {
            get { return this.tdiMode; }
            // Only BuildTdiContextMenu reads the mode, so a new value takes effect the next time
            // the menu opens.
            set { this.tdiMode = value; }
        }

        /// <summary>
        /// Gets the dockable instance agains which the context menu works
        /// </summary>
        public IDockable DockWindow
        {
            get { return this.dockable; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the default MenuItem for a specific name
        /// </summary>
        /// <param name="name">
        /// 
        /// </param>
        /// <returns>
        /// 
        /// </returns>
        public DockMenuItem GetDefaultItem(string name)
        {
            // Unknown names return null, and so does any stored item that is not a DockMenuItem.
            if (this.menus.ContainsKey(name))
            {
                return this.menus[name] as DockMenuItem;
            }
            else
            {
                return null;
            }
        }



        #endregion

        #region Implementation

        /// <summary>
        /// Disposes the current instance
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {			
			// Each item's Click handler is detached before the dictionary is cleared; after the
			// clear, GetDefaultItem returns null for every name.
			IEnumerator<RadMenuItemBase> enumerator = this.menus.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				(enumerator.Current).Click -= new EventHandler(this.Current_Click);
			}

			this.menus.Clear();

            // Removing the subscription stops the manager's event from holding a reference to this
            // menu after disposal.
            if (this.dockManager != null)
            {
                this.dockManager.LocalizationSettings.PropertyChanged -= new PropertyChangedEventHandler(LocalizationSettings_PropertyChanged);
            }

			base.Dispose(disposing);
		}

        /// <summary>
        /// Raises the <see cref="RadDropDownMenu.DropDownOpening"/>  event.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnDropDownOpening(System.ComponentModel.CancelEventArgs args)
        {			
            // Layout is suspended while many items change visibility, so only one relayout
            // happens, at ResumeLayout(true).
            this.RootElement.SuspendLayout();

            // check if we have to re-connect to the dock manager
            this.InitDockManager();

			// A window whose type is Document, or any window currently in TabbedDocument state,
			// gets the TDI menu. For example, a tool window that was dragged into the document
			// area is tabbed, so it also gets the TDI menu.
			if (this.dockable.DockType == DockType.Document || this.dockable.DockState == DockState.TabbedDocument)
			{
				this.BuildTdiContextMenu();
			}
			else
			{
				this.BuildToolWindowContextMenu();
			}

			this.RootElement.ResumeLayout(true);
			// The base call raises DropDownOpening only after the items are built, so handlers see
			// the final item set.
			base.OnDropDownOpening(args);
		}
        
		/// <summary>
		/// Initializes the context menu
		/// </summary>
		private void InitializeContextMenu()
		{
			// Keys are referenced as string literals in InitDockManager, the localization handler,
			// both builders and Current_Click, so renaming one means changing all of them. Each
			// DockMenuItem carries the state it targets; Default on Cancel means no state change.
			this.menus["Close"]             = new DockMenuItem(DockState.TabbedDocument, "Close");
            this.menus["CloseAll"]          = new DockMenuItem(DockState.TabbedDocument, "Close All But This");
            // Separators are stored in the same dictionary so the builders can toggle them by key;
            // only the named state items are cast to DockMenuItem.
            this.menus["Separator1"]        = new RadMenuSeparatorItem();
            this.menus["Floating"]          = new DockMenuItem(DockState.Floating, "Floating");
			this.menus["Dockable"]			= new DockMenuItem(DockState.Docked, "Dockable");
			this.menus["TabbedDocument"]    = new DockMenuItem(DockState.TabbedDocument, "Tabbed Document");
			this.menus["AutoHide"]          = new DockMenuItem(DockState.AutoHide, "Auto Hide");
            this.menus["Hide"]              = new DockMenuItem(DockState.Hidden, "Hide");
            this.menus["Separator2"]        = new RadMenuSeparatorItem();
			this.menus["HorizontalTabGroup"]= new DockMenuItem(DockState.TabbedDocument, "New Horizontal Tab Group");
			this.menus["VerticalTabGroup"]  = new DockMenuItem(DockState.TabbedDocument, "New Vertical Tab Group");
            this.menus["Separator3"]        = new RadMenuSeparatorItem();
            this.menus["MoveToPrevious"]    = new DockMenuItem(DockState.TabbedDocument, "Move to Previous Tab Group");
            this.menus["MoveToNext"]        = new DockMenuItem(DockState.TabbedDocument, "Move to Next Tab Group");
            this.menus["Separator4"]        = new RadMenuSeparatorItem();
            this.menus["Cancel"]            = new DockMenuItem(DockState.Default, "Cancel");

            // Every entry, separators included, is added to Items once here. The builders only
            // toggle Visibility, Enabled and IsChecked; they never add or remove items.
            IEnumerator<RadMenuItemBase> enumerator = this.menus.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
                (enumerator.Current).TextImageRelation = TextImageRelation.ImageBeforeText;

                this.Items.Add(enumerator.Current);
				(enumerator.Current).Click += new EventHandler(this.Current_Click);
			}
		}
        
        /// <summary>
        /// Handles the LocalizationSettings' PropertyChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalizationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications may only update texts while a DockingManager is connected.
            if (this.dockManager == null)
            {
                return;
            }

            // Each case re-reads its value from the connected manager rather than from the sender.
            // Property names that are not listed leave the menu unchanged.
            switch (e.PropertyName)
            {
                case "AutoHideText": 
                    this.menus["AutoHide"].Text = this.dockManager.LocalizationSettings.AutoHideText; 
                    break;
                case "CancelText": 
                    this.menus["Cancel"].Text = this.dockManager.LocalizationSettings.CancelText; 
                    break;
                case "CloseAllText": 
                    this.menus["CloseAll"].Text = this.dockManager.LocalizationSettings.CloseAllText; 
                    break;
                case "CloseText": 
                    this.menus["Close"].Text = this.dockManager.LocalizationSettings.CloseText; 
                    break;
                case "DockableText": 
                    this.menus["Dockable"].Text = this.dockManager.LocalizationSettings.DockableText; 
                    break;
                case "FloatingText": 
                    this.menus["Floating"].Text = this.dockManager.LocalizationSettings.FloatingText; 
                    break;
                case "HideText": 
                    this.menus["Hide"].Text = this.dockManager.LocalizationSettings.HideText; 
                    break;
                case "HorizontalTabGroupText": 
                    this.menus["HorizontalTabGroup"].Text = this.dockManager.LocalizationSettings.HorizontalTabGroupText; 
                    break;
                case "MoveToNextText": 
                    this.menus["MoveToNext"].Text = this.dockManager.LocalizationSettings.MoveToNextText; 
                    break;
                case "MoveToPreviousText": 
                    this.menus["MoveToPrevious"].Text = this.dockManager.LocalizationSettings.MoveToPreviousText; 
                    break;
                case "TabbedDocumentText": 
                    this.menus["TabbedDocument"].Text = this.dockManager.LocalizationSettings.TabbedDocumentText; 
                    break;
                case "VerticalTabGroupText": 
                    this.menus["VerticalTabGroup"].Text = this.dockManager.LocalizationSettings.VerticalTabGroupText;
                    break;
            }
        }
        

		/// <summary>
		/// Simply hides all the menu items
		/// </summary>
		private void HideAllItems()
		{
            // Items are set to Collapsed rather than hidden, so unused entries take no space.
            // Check marks are cleared so marks from the previous opening do not carry over.
            IEnumerator<RadMenuItemBase> enumerator = this.menus.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				(enumerator.Current).Visibility = ElementVisibility.Collapsed;
				DockMenuItem item = (enumerator.Current) as DockMenuItem;
				if (item != null)
				{
					item.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// Builds the context menu for dockable windows
		/// </summary>
		private void BuildToolWindowContextMenu()
		{
			// Only the five state items become visible in this menu; the close, tab-group,
			// separator and Cancel entries stay collapsed.
			this.HideAllItems();

			// The allowed-state mask depends only on the window's current state (see
			// DockStateEnabled).
			DockState allowedState = this.DockStateEnabled(this.dockable);

            
            // For each state item, it is enabled when its bit is in the allowed mask and checked
            // when its bit is set in the window's current DockState.
            this.menus["Floating"].Visibility = ElementVisibility.Visible;
            this.menus["Floating"].Enabled = (allowedState & DockState.Floating) == DockState.Floating;
            ((DockMenuItem)this.menus["Floating"]).IsChecked = (this.dockable.DockState & DockState.Floating) == DockState.Floating;

            this.menus["Dockable"].Visibility = ElementVisibility.Visible;
            this.menus["Dockable"].Enabled = (allowedState & DockState.Docked) == DockState.Docked;
            ((DockMenuItem)this.menus["Dockable"]).IsChecked = (this.dockable.DockState & DockState.Docked) == DockState.Docked;

			this.menus["TabbedDocument"].Visibility = ElementVisibility.Visible;
			this.menus["TabbedDocument"].Enabled = (allowedState & DockState.TabbedDocument) == DockState.TabbedDocument;
            ((DockMenuItem)this.menus["TabbedDocument"]).IsChecked = (this.dockable.DockState & DockState.TabbedDocument) == DockState.TabbedDocument;

            this.menus["AutoHide"].Visibility = ElementVisibility.Visible;
            this.menus["AutoHide"].Enabled = (allowedState & DockState.AutoHide) == DockState.AutoHide;
            ((DockMenuItem)this.menus["AutoHide"]).IsChecked = (this.dockable.DockState & DockState.AutoHide) == DockState.AutoHide;

			this.menus["Hide"].Visibility = ElementVisibility.Visible;
			this.menus["Hide"].Enabled = (allowedState & DockState.Hidden) == DockState.Hidden;
            ((DockMenuItem)this.menus["Hide"]).IsChecked = (this.dockable.DockState & DockState.Hidden ) == DockState.Hidden;                       

            // These assignments replace the mask-based Enabled values of AutoHide, Dockable,
            // Floating and Hide with the manager's Allow flags; TabbedDocument keeps its mask
            // value. For example, a docked window whose manager has AllowHiding false gets
            // AutoHide and Hide disabled, although the mask allows them.
            this.menus["AutoHide"].Enabled = this.dockable.DockManager.AllowHiding;
            this.menus["Dockable"].Enabled = this.dockable.DockManager.AllowDocking;
            this.menus["Floating"].Enabled = this.dockable.DockManager.AllowFloating;
            this.menus["Hide"].Enabled = this.dockable.DockManager.AllowHiding;

            // Per-state adjustments run after the Allow flags. They only disable items or set
            // check marks. The combined-flag, Hidden and Default cases change nothing.
            switch (this.dockable.DockState)
			{
			case WinControls.Docking.DockState.Floating:
				// A floating window cannot be auto-hidden or hidden from this menu.
				this.menus["AutoHide"].Enabled = false;
                this.menus["Hide"].Enabled = false;
                ((DockMenuItem)this.menus["AutoHide"]).IsChecked = false;				
				break;
			case WinControls.Docking.DockState.Docked:
                ((DockMenuItem)this.menus["Dockable"]).IsChecked = true;
				break;
			case WinControls.Docking.DockState.TabbedDocument:
				this.menus["AutoHide"].Enabled = false;
                ((DockMenuItem)this.menus["TabbedDocument"]).IsChecked = true;
				break;
			// An auto-hidden window leaves only Dockable and Hide enabled, as far as the manager's
			// Allow flags allow.
			case WinControls.Docking.DockState.AutoHide:
				this.menus["Floating"].Enabled = false;
				this.menus["AutoHide"].Enabled = false;
                this.menus["TabbedDocument"].Enabled = false;
                ((DockMenuItem)this.menus["AutoHide"]).IsChecked = true;
				break;
			case WinControls.Docking.DockState.Default:
				break;
			case WinControls.Docking.DockState.Floating | WinControls.Docking.DockState.Docked:
				break;
			case WinControls.Docking.DockState.Floating | WinControls.Docking.DockState.TabbedDocument:
				break;
			case WinControls.Docking.DockState.Docked | WinControls.Docking.DockState.TabbedDocument:
				break;
			case WinControls.Docking.DockState.Floating | WinControls.Docking.DockState.Docked | WinControls.Docking.DockState.TabbedDocument:
				break;
			case WinControls.Docking.DockState.Hidden:
				break;
			default:
				break;
			}

            // The "&=" can only clear the flag: AutoHide is disabled when the window sits in a
            // floating container site, and a null site leaves it unchanged.
            this.menus["AutoHide"].Enabled &= (this.dockable.DockingSite == null) || (this.dockable.DockingSite.DockingSiteType != DockingSiteType.FloatingContainerSite);
		}

		/// <summary>
		/// Builds the context menu for tabbed documents
		/// </summary>
		private void BuildTdiContextMenu()
		{
			// Every TDI build starts from a fully collapsed menu. When the manager's
			// TdiContextMenuVisible is false, the menu opens with no visible items.
			this.HideAllItems();

            if (!((DockingManager)this.dockable.DockManager).TdiContextMenuVisible)
			{
				return;
			}

			// The primary site returns a flag set of the commands that apply to this window, and
			// each bit test below reveals one item.
			Enumerations.TabbedDocumentContextCommandTypes documentContext = ((DockSite)this.dockable.DockManager.PrimarySite).GetTabbedDocumentContext(this.dockable);


			// DropContext shows only the tab-group commands and Cancel. DockableContext shows
			// close, tool-window and tab-group commands without Cancel. Any other mode value
			// leaves everything collapsed.
			if (this.tdiMode == TdiContextMenuMode.DropContext)
			{

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.NewHorizontalTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.NewHorizontalTabGroup)
				{
					this.menus["HorizontalTabGroup"].Visibility = ElementVisibility.Visible;
				}

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.NewVerticalTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.NewVerticalTabGroup)
				{
					this.menus["VerticalTabGroup"].Visibility = ElementVisibility.Visible;
				}		
		
				// The count is positive whenever the items are present, so whether the separator
				// shows depends on the inner flag test.
				if (this.menus.Count > 0)
				{
                    if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup ||
                        (documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup)
					{
						// Separator3 appears only when at least one move command will be visible
						// below it.
						this.menus["Separator3"].Visibility = ElementVisibility.Visible;
					}
				}		

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup)
				{
					this.menus["MoveToPrevious"].Visibility = ElementVisibility.Visible;
				}			

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup)
				{
					this.menus["MoveToNext"].Visibility = ElementVisibility.Visible;
				}		
		
				if (this.menus.Count > 0)
				{
					// Separator4 is shown unconditionally before Cancel in this mode.
					this.menus["Separator4"].Visibility = ElementVisibility.Visible;
				}			

				menus["Cancel"].Visibility = ElementVisibility.Visible;
			}
			else if (this.tdiMode == TdiContextMenuMode.DockableContext)
			{	
				// Each command in this mode is gated by its own bit in the site's flag set.
				if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.Close) == Enumerations.TabbedDocumentContextCommandTypes.Close)
				{
					this.menus["Close"].Visibility = ElementVisibility.Visible;
				}

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.CloseAllButThis) == Enumerations.TabbedDocumentContextCommandTypes.CloseAllButThis)
				{
					this.menus["CloseAll"].Visibility = ElementVisibility.Visible;
				}

				if (this.menus.Count > 0)
				{
                    // Separator1 goes with the state items and appears only when the
                    // ToolWindowCommands bit is set.
                    if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.ToolWindowCommands) == Enumerations.TabbedDocumentContextCommandTypes.ToolWindowCommands)
					{
						this.menus["Separator1"].Visibility = ElementVisibility.Visible;
					}
				}			

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.ToolWindowCommands) == Enumerations.TabbedDocumentContextCommandTypes.ToolWindowCommands)
				{
					// The items get the same mask-based enabling and check marks as in the
					// tool-window menu, but without the manager's Allow-flag overrides or the
					// per-state adjustments.
					DockState allowedState = this.DockStateEnabled(this.dockable);

                    this.menus["Floating"].Visibility = ElementVisibility.Visible;
                    this.menus["Floating"].Enabled = (allowedState & DockState.Floating) == DockState.Floating;
                    ((DockMenuItem)this.menus["Floating"]).IsChecked = (this.dockable.DockState & DockState.Floating) == DockState.Floating;

                    this.menus["Dockable"].Visibility = ElementVisibility.Visible;
                    this.menus["Dockable"].Enabled = (allowedState & DockState.Docked) == DockState.Docked;
                    ((DockMenuItem)this.menus["Dockable"]).IsChecked = (this.dockable.DockState & DockState.Docked) == DockState.Docked;

                    this.menus["TabbedDocument"].Visibility = ElementVisibility.Visible;
                    this.menus["TabbedDocument"].Enabled = (allowedState & DockState.TabbedDocument) == DockState.TabbedDocument;
                    ((DockMenuItem)this.menus["TabbedDocument"]).IsChecked = (this.dockable.DockState & DockState.TabbedDocument) == DockState.TabbedDocument;

                    this.menus["AutoHide"].Visibility = ElementVisibility.Visible;
                    this.menus["AutoHide"].Enabled = (allowedState & DockState.AutoHide) == DockState.AutoHide;
                    ((DockMenuItem)this.menus["AutoHide"]).IsChecked = (this.dockable.DockState & DockState.AutoHide) == DockState.AutoHide;
										
					this.menus["Hide"].Visibility = ElementVisibility.Visible;
					this.menus["Hide"].Enabled = (allowedState & DockState.Hidden) == DockState.Hidden;
                    ((DockMenuItem)this.menus["Hide"]).IsChecked = (this.dockable.DockState & DockState.Hidden ) == DockState.Hidden;
				}
	
				if (this.menus.Count > 0)
				{
                    if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.NewHorizontalTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.NewHorizontalTabGroup ||
                        (documentContext & Enumerations.TabbedDocumentContextCommandTypes.NewVerticalTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.NewVerticalTabGroup)
					{
						// Separator2 is shown when either new-tab-group command will be visible.
						this.menus["Separator2"].Visibility = ElementVisibility.Visible;
					}	
				}		

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.NewHorizontalTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.NewHorizontalTabGroup)
				{
					this.menus["HorizontalTabGroup"].Visibility = ElementVisibility.Visible;
				}

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.NewVerticalTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.NewVerticalTabGroup)
				{
					this.menus["VerticalTabGroup"].Visibility = ElementVisibility.Visible;
				}		
		
				if (this.menus.Count > 0)
				{
                    if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup ||
                        (documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup)
					{
						this.menus["Separator3"].Visibility = ElementVisibility.Visible;
					}
				}		

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToPreviousTabGroup)
				{
					this.menus["MoveToPrevious"].Visibility = ElementVisibility.Visible;
				}			

                if ((documentContext & Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup) == Enumerations.TabbedDocumentContextCommandTypes.MoveToNextTabGroup)
				{
					this.menus["MoveToNext"].Visibility = ElementVisibility.Visible;
				}
			}
		}

        /// <summary>
        /// Determines the allowed docking states for a specified window
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        DockState DockStateEnabled(IDockable window)
        {
            // The mask starts at Default (zero), so any combined-flag state or unlisted value
            // allows no state and disables every state item.
            DockState allowedState = DockState.Default;

            switch (window.DockState)
            {
                // A floating window may change to any state except AutoHide.
                case DockState.Floating:
                    allowedState = DockState.Floating | DockState.Docked | DockState.TabbedDocument | DockState.Hidden;
                    break;
                case DockState.Docked:
                    allowedState = DockState.Floating | DockState.Docked | DockState.TabbedDocument | DockState.AutoHide | DockState.Hidden;
                    break;
                case DockState.TabbedDocument:
                    allowedState = DockState.Floating | DockState.Docked | DockState.TabbedDocument | DockState.Hidden;
                    break;
                // An auto-hidden window may only dock, stay auto-hidden or hide; Floating and
                // TabbedDocument are not allowed.
                case DockState.AutoHide:
                    allowedState = DockState.Docked | DockState.AutoHide | DockState.Hidden;
                    break;
                // Hidden and Default windows may move to all five states.
                case DockState.Hidden:
                    allowedState = DockState.Floating | DockState.Docked | DockState.TabbedDocument | DockState.AutoHide | DockState.Hidden;
                    break;
                case DockState.Default:
                    allowedState = DockState.Floating | DockState.Docked | DockState.TabbedDocument | DockState.AutoHide | DockState.Hidden;
                    break;
                case DockState.Floating | DockState.Docked:
                    break;
                case DockState.Floating | DockState.TabbedDocument:
                    break;
                case DockState.Docked | DockState.TabbedDocument:
                    break;
                case DockState.Floating | DockState.Docked | DockState.TabbedDocument:
                    break;
                default:
                    break;
            }

            return allowedState;
        }

		/// <summary>
		/// Handles the click event of the RadMenuItem
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Current_Click(object sender, EventArgs e)
		{
			// A sender that is not a RadMenuItem skips the key lookup and falls through to the
			// state-change path.
			RadMenuItem item = sender as RadMenuItem;
			if (item != null)
			{
				//which key is that?
				string itemKey = string.Empty;
				// The key is found by a linear search comparing item references. itemKey stays
				// empty if the item is no longer in the dictionary, for example after disposal.
				foreach (string key in this.menus.Keys)
				{
					if ((object)this.menus[key] == (object)item)
					{
						itemKey = key;
						break;
					}
				}
				// The six tab-group and close commands are forwarded to the primary DockSite with
				// this window and then return, so they never reach the state-change code below.
				if (itemKey == "HorizontalTabGroup")
				{
					if (this.dockable.DockManager != null)
					{
						(this.dockable.DockManager.PrimarySite as DockSite).NewHorizontalTabGroup(this.dockable);
					}
					return;
				}
				else if (itemKey == "VerticalTabGroup")
				{
					if (this.dockable.DockManager != null)
					{
						(this.dockable.DockManager.PrimarySite as DockSite).NewVerticalTabGroup(this.dockable);
					}
					return;
				}
				else if (itemKey == "Close")
				{
					if (this.dockable.DockManager != null)
					{
						(this.dockable.DockManager.PrimarySite as DockSite).CloseDocument(this.dockable);
					}
					return;
				}
				else if (itemKey == "CloseAll")
				{
					if (this.dockable.DockManager != null)
					{
						(this.dockable.DockManager.PrimarySite as DockSite).CloseAllDocuments(this.dockable);
					}
					return;
				}
				else if (itemKey == "MoveToPrevious")
				{
					if (this.dockable.DockManager != null)
					{
						(this.dockable.DockManager.PrimarySite as DockSite).MoveToPreviousTabGroup(this.dockable);
					}
					return;
				}
				else if (itemKey == "MoveToNext")
				{
					if (this.dockable.DockManager != null)
					{
						(this.dockable.DockManager.PrimarySite as DockSite).MoveToNextTabGroup(this.dockable);
					}
					return;
				}
			}


            // A DockMenuItem whose DockState is Default, such as Cancel, only closes the menu. For
            // any other state item, the manager is asked to change the window's state.
            if (this.dockable != null && ((DockMenuItem)sender).DockState != DockState.Default)
            {
                // The arguments pair the item's target state with the window's current state. For
                // example, clicking Floating on a docked window passes (Floating, Docked, window).
                DockingChangedEventArgs args = new DockingChangedEventArgs(((DockMenuItem)sender).DockState, this.dockable.DockState, this.dockable);
                (this.dockable.DockManager as DockingManager).CallDockingStateChanged(this.dockable, args);
            }
		}

		#endregion

        #region IDisposable Members

        /// <summary>
        /// This explicit interface implementation re-implements IDisposable, so calls through an
        /// IDisposable reference come here. It performs the same cleanup as the Dispose(bool)
        /// override and then calls base.Dispose().
        /// </summary>
        void IDisposable.Dispose()
        {			
			IEnumerator<RadMenuItemBase> enumerator = this.menus.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				(enumerator.Current).Click -= new EventHandler(this.Current_Click);
			}

			this.menus.Clear();
            
            if (this.dockManager != null)
            {
                this.dockManager.LocalizationSettings.PropertyChanged -= new PropertyChangedEventHandler(LocalizationSettings_PropertyChanged);
            }

            base.Dispose();
        }

        #endregion
    }
}
