namespace AlnoZa.Utils
{
    /// <summary>
    /// The tags of a media file and its artwork pictures.
    /// </summary>
    public class TagsInfo
    {
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Year { get; set; }
        public string Genre { get; set; }
        public string Comment { get; set; }
        public int Track { get; set; }
        public bool AttachPicture { get; set; }
        public string ArtworkFileName { get; set; }
        public ArtworkSet Artworks { get; } = new ArtworkSet();

        /// <summary>
        /// Turns missing text tags into empty strings, so callers need no null checks.
        /// </summary>
        public void SetDefaultValuesForEmptyFields()
        {
            Title = Title ?? "";
            Artist = Artist ?? "";
            Album = Album ?? "";
            Year = Year ?? "";
            Genre = Genre ?? "";
            Comment = Comment ?? "";
        }
    }
}
