using System;
using System.Collections;
using System.Collections.Generic;

namespace Telerik.WinControls.Docking
{
	/// <summary>
	///	A read only collection of dockable windows.
	/// </summary>
	public class DockableWindowCollection: System.Collections.ReadOnlyCollectionBase
	{
		public DockableWindowCollection()
		{
		}

		/// <summary>
		/// Items are copied without a type check, so the indexer throws InvalidCastException for an
		/// item that is not an IDockable. A null list throws.
		/// </summary>
		public DockableWindowCollection(IList sourceList)
		{
			this.InnerList.AddRange(sourceList);
        }

		//Retrieves the window at the specified index location within the collection
		public IDockable this[int index]
		{
			get
			{
				return((IDockable) this.InnerList[index]);
			}
		}

		//Determines the index for a specific window
		public int IndexOf(IDockable window)
		{
			// Matching uses Equals. Duplicates are allowed, so this returns the first match.
			return(this.InnerList.IndexOf(window));
		}

		//Indicates whether a window has already been added to this collection
		public bool Contains(IDockable window)
		{
			return(this.InnerList.Contains(window));
		}

		//Add a window to the collection
		internal int Add(IDockable window)
		{
			// Mutators are internal, so the collection is read-only outside this assembly.
			return(this.InnerList.Add(window));
		}

		//Removes a specified window from the collection
		internal void RemoveAt(int index)
		{
			this.InnerList.RemoveAt(index);
		}

		//Adds a range of windows to the collection
		internal void AddRange(IDockable[] windows)
		{
			for (int i = 0; i < windows.Length; i++)
			{
				this.Add(windows[i]);
			}
		}

		//Adds a range of windows to the collection
		internal void AddRange(DockableWindowCollection value)
		{
			for (int i = 0; i < value.Count; i++)
			{
				this.Add(value[i]);
			}
		}

	}
}
