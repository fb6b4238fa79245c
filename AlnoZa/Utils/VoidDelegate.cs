namespace AlnoZa.Utils
{
	public delegate void VoidDelegate();
}
