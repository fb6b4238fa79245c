namespace AlnoZa.YouTubeResources.Properties
{
	/// <summary>The YouTube images' resource set; the framework library carries no such images, so lookups find none.</summary>
	public class Resources
	{
	}
}
