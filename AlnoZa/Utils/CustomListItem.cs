namespace AlnoZa.Utils
{
	/// <summary>A list entry that carries an object, drawn by a row of type T.</summary>
	public class CustomListItem<T>
	{
		public object Object;
	}
}
