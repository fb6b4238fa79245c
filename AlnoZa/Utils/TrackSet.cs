namespace AlnoZa.Utils
{
	/// <summary>The tracks of a source that holds several; the program converts single files and passes none.</summary>
	public class TrackSet
	{
	}
}
