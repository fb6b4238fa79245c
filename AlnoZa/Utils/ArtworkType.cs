namespace AlnoZa.Utils
{
    /// <summary>
    /// Where an artwork picture comes from or what it shows.
    /// </summary>
    public enum ArtworkType
    {
        Front,
        Original,
        FromYoutube,
        FrameAsArtwork
    }
}
