namespace AlnoZa.Utils
{
	/// <summary>The row kind of a CustomListItem.</summary>
	public class CustomListItemRow
	{
	}
}
