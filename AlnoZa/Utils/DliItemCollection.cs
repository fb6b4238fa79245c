using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
	/// <summary>The rows of a Dl2View. Changed tells the view to redraw; batch removals leave that to the caller.</summary>
	public class DliItemCollection : List<DliItem>
	{
		public event EventHandler Changed;

		public new void Add(DliItem item) { base.Add(item); OnChanged(); }

		public new void Insert(int index, DliItem item) { base.Insert(index, item); OnChanged(); }

		/// <summary>Puts the item at the top of the list.</summary>
		public void Insert(DliItem item) { Insert(0, item); }

		public new void Clear() { base.Clear(); OnChanged(); }

		public bool Remove(DliItem item, bool isBatch)
		{
			bool removed = base.Remove(item);
			if (removed && !isBatch)
				OnChanged();
			return removed;
		}

		void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
