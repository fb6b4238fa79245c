namespace AlnoZa.Utils
{
	/// <summary>A source of settings that fills a PropsProvider.</summary>
	public interface IPropsReader
	{
		void ReadInto(PropsProvider provider);
	}
}
