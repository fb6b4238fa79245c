namespace AlnoZa.Utils
{
	public delegate void VoidStringDelegate(string value);
}
