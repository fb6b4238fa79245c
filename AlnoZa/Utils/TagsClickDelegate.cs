using System.Collections.Generic;

namespace AlnoZa.Utils
{
	public delegate void TagsClickDelegate(IList<DliItem> items);
}
