namespace AlnoZa.Utils
{
	/// <summary>Registers a setting to be kept between runs, with the value it has until the user changes it.</summary>
	public interface IPropsSaveToHelper
	{
		void addStorableValue(string key, object defaultValue);
	}
}
