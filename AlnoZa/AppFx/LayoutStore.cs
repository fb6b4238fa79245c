namespace AlnoZa.AppFx
{
	/// <summary>Layout numbers of a form, by index.</summary>
	public class LayoutStore
	{
		readonly object[] values;

		public LayoutStore(params object[] values) { this.values = values; }

		public object Get(int index) { return values[index]; }
	}
}
