namespace AlnoZa.Utils
{
    /// <summary>
    /// Where an artwork picture comes from or what it shows.
    /// </summary>
    public enum ArtworkType
    {
        Front,
        /// <summary>The cover found by the tag look-up.</summary>
        Original,
        FromYoutube,
        FrameAsArtwork
    }
}
