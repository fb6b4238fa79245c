namespace AlnoZa.Utils
{
    /// <summary>
    /// The tags of a media file and its artwork pictures.
    /// </summary>
    public class TagsInfo
    {
        public TagsInfo() { }

        /// <summary>A copy of the other's text tags, track, picture choice and artwork file.</summary>
        public TagsInfo(TagsInfo other)
        {
            Title = other.Title; Artist = other.Artist; Album = other.Album; Year = other.Year; Genre = other.Genre;
            Comment = other.Comment; Track = other.Track; AttachPicture = other.AttachPicture; ArtworkFileName = other.ArtworkFileName;
        }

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
