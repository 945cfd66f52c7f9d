/*
 * Holds an ordered list of dockable items that reports each insert, add, remove or clear to
 * LayoutListChanged listeners, and builds on it a docking group that carries its own dock state,
 * position, sizes and text. Every handler is stored in a single EventHandlerList that is created
 * on first use and keyed by static objects. Most LayoutList setters raise PropertyChanged only
 * when the value really changes. A change of ActiveElement also raises ActiveElementChanged. Text
 * and Activate go to the active element first, then to the first item, and only then to the list
 * itself. SetDockManager and SetDockingSite push the manager or site down to every child.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Wraps a List&lt;T&gt; and raises LayoutListChanged after each change made through Insert,
    /// RemoveAt, Clear, Remove or Add; the change type and its arguments travel in
    /// LayoutListEventArgs.
    /// </summary>
    public class LayoutableCollection<T> : IList<T>, INotifyPropertyChanged
    {
        private static readonly object LayoutListChangedEventKey = new object();
        private static readonly object PropertyChangedEventKey = new object();

        private EventHandlerList events;

        /// <summary>
        /// The handler list is built on the first add or raise, so an instance that nobody
        /// subscribes to never allocates one.
        /// </summary>
        protected EventHandlerList Events
        {
            get
            {
                if (this.events == null)
                {
                    this.events = new EventHandlerList();
                }
                return this.events;
            }
        }

        [Category("Action"), Browsable(true)]
        public event LayoutListEventHandler LayoutListChanged
        {
            add
            {
                this.Events.AddHandler(LayoutableCollection<T>.LayoutListChangedEventKey, value);
            }
            remove
            {
                this.Events.RemoveHandler(LayoutableCollection<T>.LayoutListChangedEventKey, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void OnLayoutListChanged(LayoutListEventArgs e)
        {
            // Looks up whatever handlers are registered under the key at the moment of raising;
            // with no subscribers nothing is called.
            LayoutListEventHandler layoutListChanged = (LayoutListEventHandler)
                this.Events[LayoutableCollection<T>.LayoutListChangedEventKey];

            if (layoutListChanged != null)
            {
                layoutListChanged(this, e);
            }
        }

        #region List members

        List<T> items;

        public LayoutableCollection()
        {
            this.items = new List<T>();
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);

            // Raised after the insert, so handlers already see the item at the index passed in the
            // arguments.
            OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.Insert, new object[] { index, item }));
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);

            // Only the index is passed, because the item is already gone when handlers run.
            OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.RemoveAt, new object[] { index }));
        }

        public T this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                // Replacing an item through the indexer raises no LayoutListChanged, so listeners
                // are not told about it.
                items[index] = value;
            }
        }

        public void Clear()
        {
            items.Clear();

            // The argument array holds a single null element, so handlers that read the first
            // argument get null rather than an index error.
            OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.Clear, new object[1]));
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(T item)
        {
            // Nothing is raised when the item is not found, so removing a missing item is silent
            // and returns false.
            bool removed = items.Remove(item);

            if (removed)
            {
                OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.Remove, new object[] { item }));
            }

            return removed;
        }

        /// <summary>
        /// Calls made through an ICollection&lt;T&gt; reference land here; this does the same as
        /// the public Remove, with the same event.
        /// </summary>
        bool System.Collections.Generic.ICollection<T>.Remove(T item)
        {
            bool removed = items.Remove(item);

            if (removed)
            {
                OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.Remove, new object[] { item }));
            }

            return removed;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Add(T item)
        {
            items.Add(item);

            OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.Add, new object[] { item }));
        }

        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return;
            }

            // The AddRange notice is raised before any item is added, and then each Add raises its
            // own Add notice; three items give one AddRange event followed by three Add events. A
            // null collection raises nothing.
            OnLayoutListChanged(new LayoutListEventArgs(LayoutListChangeType.AddRange, new object[] { collection }));

            foreach (T item in collection)
            {
                this.Add(item);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.Events.AddHandler(LayoutableCollection<T>.PropertyChangedEventKey, value);
            }
            remove
            {
                this.Events.RemoveHandler(LayoutableCollection<T>.PropertyChangedEventKey, value);
            }
        }

        protected virtual void OnNotifyPropertyChanged(string propertyName)
        {
            this.OnNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnNotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler ev = (PropertyChangedEventHandler)this.Events[LayoutableCollection<T>.PropertyChangedEventKey];

            if (ev != null)
            {
                ev(this, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// A group of dockables that acts as one dockable tool window and passes text, activation, dock
    /// manager and docking site on to its children.
    /// </summary>
    public class LayoutList : LayoutableCollection<IDockable>, IDockable, ILayoutController, IDraggable, IComparable, ISupportDockingInternal
    {
        /// <summary>
        /// The default dock size is 100 wide by 200 high.
        /// </summary>
        private const int DEFAULT_WIDHT = 100;
        private const int DEFAULT_HEIGHT = 200;

        private DockState dockState;
        private DockPosition dockPos;
        private string text;
        private Size dockSize;
        private Size floatSize;
        private Rectangle bounds;
        private Orientation orientation;
        bool visible;


        private IDockable activeElement;
        private static readonly object ActiveElementChangedEventKey = new object();

        [Category("Action"), Browsable(true)]
        public event LayoutListEventHandler ActiveElementChanged
        {
            add
            {
                this.Events.AddHandler(ActiveElementChangedEventKey, value);
            }
            remove
            {
                this.Events.RemoveHandler(ActiveElementChangedEventKey, value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected virtual void OnActiveElementChanged(LayoutListEventArgs e)
        {
            LayoutListEventHandler handler = (LayoutListEventHandler)
                this.Events[ActiveElementChangedEventKey];

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public LayoutList()
        {
            // Both sizes are set through the fields, so no change notice is raised and bounds
            // stays empty until Bounds or PreferredDockSize is assigned.
            dockSize = new Size(DEFAULT_WIDHT, DEFAULT_HEIGHT);
            floatSize = new Size(150, 300);
        }

        public LayoutList(string text)
            : this()
        {
            // This stored text is only shown while the list has no active element and no items.
            this.text = text;
        }

        protected override void OnNotifyPropertyChanged(string propertyName)
        {
            // The base raises PropertyChanged first; for "ActiveElement" the ActiveElementChanged
            // event then follows with the new element as its single argument.
            base.OnNotifyPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "ActiveElement":
                    OnActiveElementChanged(new LayoutListEventArgs(LayoutListChangeType.ActiveElement, new object[] { ActiveElement }));
                    break;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnNotifyPropertyChanged("Visible");
                }
            }
        }

        #region IDockable Members
        public IDockable ActiveElement
        {
            get
            {
                return this.activeElement;
            }
            set
            {
                if (this.activeElement != value)
                {
                    this.activeElement = value;
                    OnNotifyPropertyChanged("ActiveElement");
                }
            }
        }

        private ILayoutPresenter layoutPresenter;

        public ILayoutPresenter LayoutPresenter
        {
            get
            {
                return this.layoutPresenter;
            }
            set
            {
                if (this.layoutPresenter != value)
                {
                    this.layoutPresenter = value;
                    OnNotifyPropertyChanged("LayoutPresenter");
                }
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return this.bounds;
            }
            set
            {
                if (this.bounds != value)
                {
                    this.bounds = value;
                    // Setting the preferred size here writes the same size back into bounds and
                    // may raise "DockSize"; "Bounds" is raised only after that.
                    this.PreferredDockSize = this.bounds.Size;
                    OnNotifyPropertyChanged("Bounds");
                }
            }
        }

        public Orientation Orientation
        {
            get
            {
                return this.orientation;
            }
            set
            {
                if (this.orientation != value)
                {
                    this.orientation = value;
                    OnNotifyPropertyChanged("Orientation");
                }
            }
        }

        public DockState DockState
        {
            get
            {
                return this.dockState;
            }
            set
            {
                if (this.dockState != value)
                {
                    this.dockState = value;
                    OnNotifyPropertyChanged("DockState");
                }
            }
        }

        public DockType DockType
        {
            // Always a tool window, whatever the items are.
            get { return DockType.ToolWindow; }
        }

        public DockPosition DockPosition
        {
            get
            {
                return this.dockPos;
            }
            set
            {
                if (this.dockPos != value)
                {
                    this.dockPos = value;
                    OnNotifyPropertyChanged("DockPosition");
                }
            }
        }

        /// <summary>
        /// The getter tries the active element's text first, then the first item's, then the stored
        /// text. An empty list with no active element returns what the constructor or setter
        /// stored.
        /// </summary>
        public string Text
        {
            get
            {
                if (this.activeElement == null)
                {
                    if (this.Count > 0)
                    {
                        return this[0].Text;
                    }
                }
                else
                {
                    return activeElement.Text;
                }

                return this.text;
            }
            set
            {
                // Writes to the same target the getter reads, so the stored text changes only
                // while the list is empty and nothing is active.
                if (this.activeElement == null)
                {
                    if (this.Count > 0)
                    {
                        this[0].Text = value;

                        return;
                    }
                }
                else
                {
                    activeElement.Text = value;
                    return;
                }

                this.text = value;
            }
        }

        public Size PreferredDockSize
        {
            get
            {
                return this.dockSize;
            }
            set
            {
                if (this.dockSize != value)
                {
                    this.dockSize = value;
                    // Keeps the bounds size equal to the preferred dock size but leaves the
                    // location as it is; this path raises no "Bounds" notice.
                    this.bounds.Size = this.dockSize;
                    // The notice names "DockSize", not the property name, so listeners must match
                    // on that string.
                    OnNotifyPropertyChanged("DockSize");
                }
            }
        }

        public Size PreferredFloatSize
        {
            get
            {
                return this.floatSize;
            }
            set
            {
                if (this.floatSize != value)
                {
                    this.floatSize = value;
                    // Raised as "FloatSize", not under the property name.
                    OnNotifyPropertyChanged("FloatSize");
                }
            }
        }

        private IDockManager manager;

        public IDockManager DockManager
        {
            get
            {
                return this.manager;
            }
            set
            {
                if (this.manager != value)
                {
                    this.manager = value;
                    OnNotifyPropertyChanged("DockManager");
                }
            }
        }

        private IDockingSite site;

        public IDockingSite DockingSite
        {
            get { return this.site; }
        }

        /// <summary>
        /// Same lookup order as the public Text, for callers that hold an IDockable reference.
        /// </summary>
        string IDockable.Text
        {
            get
            {
                if (this.activeElement == null)
                {
                    if (this.Count > 0)
                    {
                        return this[0].Text;
                    }
                }
                else
                {
                    return activeElement.Text;
                }

                return this.text;
            }
            set
            {
                if (this.activeElement == null)
                {
                    if (this.Count > 0)
                    {
                        this[0].Text = value;

                        return;
                    }
                }
                else
                {
                    activeElement.Text = value;
                    return;
                }

                this.text = value;
            }
        }

        public Guid ID
        {
            get
            { return new Guid(); }
            // Assigned values are discarded.
            set
            {
            }
        }

        #endregion

        public override int GetHashCode()
        {
            // Weight starts at 1 and squaring keeps it at 1, so each docked item adds 2 and any
            // other item adds 1. Three items with two docked give 2 + 2 + 1 = 5, and an empty list
            // gives 0.
            int weight = 1, hash = 0;

            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].DockState == DockState.Docked)
                {
                    hash += weight + 1;
                }
                else
                {
                    hash += weight;
                }

                weight *= weight;
            }

            return hash;
        }

        /// <summary>
        /// Activates the active element if there is one, otherwise the first item; an empty list
        /// with no active element does nothing.
        /// </summary>
        public void Activate()
        {
            if (this.ActiveElement != null)
            {
                this.ActiveElement.Activate();
            }
            else if (this.Count > 0)
            {
                this[0].Activate();
            }
        }
    
        Image image = null;

        public Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        /// <summary>
        /// Two lists are ordered by the numeric value of their DockPosition, and equal positions
        /// compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (this == obj)
            {
                return 0;
            }

            LayoutList other = obj as LayoutList;

            if (other != null)
            {
                if (DockPosition > other.DockPosition)
                {
                    return 1;
                }

                return DockPosition < other.DockPosition ? -1 : 0;
            }

            // A null or any object that is not a LayoutList counts as smaller, so this list sorts
            // after it.
            return 1;
        }

        /// <summary>
        /// Starts true and is only read or written through the internal BuildList property.
        /// </summary>
        private bool buildList = true;

        internal bool BuildList
        {
            get
            {
                return buildList;
            }
            set
            {
                buildList = value;
            }
        }

        private string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        #region IDraggable Members

        /// <summary>
        /// Always returns null and ignores assignments; the drag callbacks below do nothing.
        /// </summary>
        public IDragManager DragManager
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public void OnDragBegan()
        {
        }

        public void OnDragEnded()
        {
        }

        /// <summary>
        /// Converts the presenter's client bounds into screen coordinates. LayoutPresenter must be
        /// set and its LayoutPresenterSite must be a Control, or this throws a
        /// NullReferenceException.
        /// </summary>
        public Rectangle DragableFrame
        {
            get
            {
                Control c = this.LayoutPresenter.LayoutPresenterSite as Control;

                return c.RectangleToScreen(this.LayoutPresenter.PresenterClientBounds);
            }
        }

        #endregion

        #region ISupportDockingInternal Members

        public void SetDockManager(IDockManager manager)
        {
            // Children are updated only when the manager actually changes. No PropertyChanged is
            // raised here, while the DockManager setter raises a notice but does not reach the
            // children.
            if (this.manager != manager)
            {
                this.manager = manager;

                // The foreach casts each item, so an item that does not implement
                // ISupportDockingInternal throws InvalidCastException.
                foreach (ISupportDockingInternal sdiElement in this)
                {
                    sdiElement.SetDockManager(manager);
                }
            }
        }

        public void SetDockingSite(IDockingSite site)
        {
            // Like SetDockManager, this passes the site to every child only when it changes, and
            // each child must implement ISupportDockingInternal.
            if (this.site != site)
            {
                this.site = site;

                foreach (ISupportDockingInternal sdiElement in this)
                {
                    sdiElement.SetDockingSite(site);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the state directly, skipping both the equality check and the "DockState" notice
        /// that the DockState setter raises.
        /// </summary>
        public void SetState(DockState state)
        {
            this.dockState = state;
        }

        public ILayoutPresenter DefaultPresenter
        {
            get
            {

                // Returns the same presenter as LayoutPresenter, so it is null until one is
                // assigned.
                return this.LayoutPresenter;
            }
        }

        public void SetGuid(string guid)
        {
        }

        private DockPosition hidePos;

        internal DockPosition HidePosition
        {
            get
            {
                return this.hidePos;
            }
            set
            {
                this.hidePos = value;
            }
        }

        #region ISupportViewHost Members

        public event EventHandler Activated;
        /// <summary>
        /// Passes the caller's sender and arguments on unchanged, so handlers see the original
        /// source rather than this list.
        /// </summary>
        public void RaiseActivated(object sender, EventArgs e)
        {
            if (Activated != null)
            {
                Activated(sender, e);
            }
        }

        public void RaiseDeactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Always returns false, and no handler is called.
        /// </summary>
        public bool RaiseClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            return false;
        }

        public void RaiseClosed(object sender, EventArgs e)
        {
        }

        #endregion

    }
}
