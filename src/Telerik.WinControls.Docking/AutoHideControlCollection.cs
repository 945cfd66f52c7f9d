using System.Windows.Forms;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// Provides read-only control collection implementation that is used by the <see cref="AutoHideContainer"/>
    /// </summary>
    internal class AutoHideControlCollection : Control.ControlCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoHideControlCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public AutoHideControlCollection(Control owner): base(owner)
        {
            
        }

        /// <summary>
        /// After the owner is created, every mutating member here silently does nothing, so the
        /// collection can change only before creation and callers get no exception.
        /// </summary>
        public override void Clear()
        {
            if (!Owner.Created)
                base.Clear();
        }

        /// <summary>
        /// Adds the <see cref="Control"/> with the specified value to this control collection.
        /// </summary>
        /// <param name="value">The <see cref="Control"/> to add.</param>
        public override void Add(Control value)
        {
            // A control added after the owner is created is dropped and never gets the owner as
            // parent.
            if(!Owner.Created)
                base.Add(value);
        }


        public override void AddRange(Control[] controls)
        {
            if (!Owner.Created)
                base.AddRange(controls);
        }

        public override void Remove(Control value)
        {
            if (!Owner.Created)
                base.Remove(value);
        }
        public override void RemoveByKey(string key)
        {
            if (!Owner.Created)
                base.RemoveByKey(key);
        }

    }
}
