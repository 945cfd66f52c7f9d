/*
 * Specializes the dockable panel as a document that reports DockType.Document, starts with a dark
 * control background and the caption "Document", and can be linked to an MDI child form. Its
 * Activate repeats the base sequence but always activates the presenter. After focusing, it
 * reaches the containing form through reflection to activate the linked MDI child, then raises
 * Activated. DockState is redeclared with the same transition rules, and Text only updates the tab
 * in a document presenter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using Telerik.WinControls.UI;

namespace Telerik.WinControls.Docking
{
	/// <summary>
	/// Represents a document pane and it's wrapped by the RadDocument class
	/// </summary>
	[ToolboxItem(false)]
    [Designer("Telerik.WinControls.Docking.Design.LayoutElementDesigner, Telerik.WinControls.UI.Design, Version=2010.2.10.0914, Culture=neutral, PublicKeyToken=5bb2a467cbec794e")] 
	[Designer("System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(IRootDesigner))]
	public class DocumentPane : DockWindow
	{
		/// <summary>
		/// Assigned only through MdiChildInternal; the public MdiChild property only reads it.
		/// </summary>
		private System.Windows.Forms.Form mdiChild;
		
		static DocumentPane()
		{
		}
		
		/// <summary>
		/// Overwrites the base caption field directly, so no presenter update runs during
		/// construction.
		/// </summary>
		public DocumentPane()
		{
            this.BackColor = SystemColors.ControlDark;
		    this.text = "Document";
		}

		/// <summary>
		/// Differs from the base Activate in two ways: the presenter is activated even when it
		/// already shows this window, and a linked MDI child is activated after focusing.
		/// </summary>
		public override void Activate()
		{
            if (manager != null && manager is DockingManager)
            {
                if (!(manager as DockingManager).ProcessEvents)
                {
                    return;
                }

                if (this.DockState == DockState.AutoHide)
                {
                    (manager as DockingManager).ActivateContent(this);
                }
            }

            if (DefaultPresenter != null)
            {
                DefaultPresenter.LayoutList.ActiveElement = this;
                DefaultPresenter.Activate();
                if (this.DockingSite is DockSite)
                {
                    (this.DockingSite as DockSite).Deactivate(DefaultPresenter, true);
                }
            }

            this.Focus();
            
            if (this.mdiChild != null)
            {
                Form form = this.FindForm();

                if (form != null && !form.Disposing && !form.IsDisposed)
                {
                    // ActivateMdiChild is a non-public Form method, found by reflection; if the
                    // lookup returns null, no MDI activation happens and Activated is still
                    // raised.
                    MethodInfo mi = form.GetType().GetMethod("ActivateMdiChild", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.ExactBinding);

                    if (mi != null)
                    {
                        mi.Invoke(form, new object[] { this.mdiChild });
                    }
                }
            }
			OnActivated(new EventArgs());
		}
		
		#region Properties

		internal Form MdiChildInternal
		{
			get { return this.mdiChild; }
			set	{ this.mdiChild = value; }
		}
		
		[Browsable(false)]
		public Form MdiChild
		{
			get { return this.mdiChild; }
		}

		/// <summary>
		/// Declared with new, not override, so code that holds a DockWindow reference runs the base
		/// setter and its error messages. The transitions themselves are identical, including
		/// Default being handled like Docked.
		/// </summary>
		[Category("Docking")]
		public new DockState DockState
		{
			get { return dockState; }
			set
			{
                if (this.dockState == value || ((DesignMode) && (value == DockState.Floating)))
                {
                    return;
                }

                if ((dockState == DockState.Hidden || dockState == DockState.AutoHide) &&
					(value == DockState.Docked || value == DockState.Floating))
				{
					Show();
					return;
				}

                if (this.dockState == DockState.Docked && (value == DockState.Hidden || value == DockState.AutoHide))
				{
                    if (this.DockManager != null)
                    {
                        this.DockManager.Hide(this, value == DockState.AutoHide);
                    }
					return;
				}

                if (this.dockState == DockState.TabbedDocument && value == DockState.AutoHide)
                {
                    if (this.DesignMode)
                    {
                        throw new NotSupportedException("This is not valid state for tabbed document container.");
                    }
                    return;
                }

                if (this.dockState == DockState.AutoHide && value == DockState.TabbedDocument)
                {
                    if (this.DesignMode)
                    {
                        throw new NotSupportedException("This is not valid state for DocumentPane.");
                    }

                    return;
                }
				
				dockState = value;

                if (manager == null)
                {
                    return;
                }

                switch (dockState)
                {
                    case DockState.Floating:
                        {
                            DockManager.Float(this);
                            break;
                        }
                    case DockState.Docked:
                        {
                            DockManager.SetDock(this, this.DockPosition);
                            break;
                        }
                    case DockState.AutoHide:
                        {
                            DockManager.Hide(this, true);
                            break;
                        }
                    case DockState.Hidden:
                        {
                            DockManager.Hide(this);
                            break;
                        }
                    case DockState.TabbedDocument:
                        {
                            DockManager.PrimarySite.SetDocument(this);
                            break;
                        }
                    case DockState.Default:
                        {
                            DockManager.SetDock(this, this.DockPosition);
                            break;
                        }
                }
            }
		}

		/// <summary>
		/// Documents report Document, and DockWindow members that switch on DockType can tell them
		/// apart from tool windows.
		/// </summary>
		[Browsable(false)]
		public override DockType DockType
		{
			get{ return DockType.Document; }
		}

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return text; }
			set
			{
				text = value;
                if (this.DefaultPresenter != null)
                {
                    DocumentPresenterControl presenter = this.DefaultPresenter as DocumentPresenterControl;
                    if (presenter != null)
                    {
                        DockableTab tab = presenter.DocumentPresenterElement.GetTabByElement(this);
                        if (tab != null)
                        {
                            tab.Text = text;
                            presenter.DocumentPresenterElement.TabStripElement.PerformLayoutCore(tab);
                        }
                    }

                }
            }
        }
		#endregion
	}
}
