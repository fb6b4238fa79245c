namespace AlnoZa.Presets
{
	/// <summary>A download or conversion format. Its settings come with the presets.</summary>
	public class Preset
	{
	}
}
