namespace AlnoZa.Utils
{
	/// <summary>A combo box entry: a value shown under a text.</summary>
	public class ComboBoxItem<T>
	{
		public T Value;
		string text;

		public ComboBoxItem(T value, string text)
		{
			Value = value;
			this.text = text;
		}

		public override string ToString() { return text; }
	}
}
