using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The artwork picture files of one item by type, and the type that is to be used.
    /// </summary>
    public class ArtworkSet
    {
        public Dictionary<ArtworkType, string> Items { get; } = new Dictionary<ArtworkType, string>();
        public ArtworkType UsableArtwork { get; set; }

        /// <summary>
        /// Sets the picture file of a type, replacing an earlier one.
        /// </summary>
        public void Add(ArtworkType type, string path)
        {
            Items[type] = path;
        }
    }
}
