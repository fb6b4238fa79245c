namespace AlnoZa.Utils
{
    /// <summary>
    /// The tags to write into a converted file.
    /// </summary>
    public class ConversionInfo : TagsInfo
    {
    }
}
