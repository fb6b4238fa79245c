namespace AlnoZa.RockId_EXTERN
{
	/// <summary>The entries of a song-recognition answer, by the names the answer's dictionary keys them with.</summary>
	public enum RockIdEntryIds
	{
		Artist, Track, Release, ReleaseGenre, ReleaseDate, TrackNumber, ReleaseArtworkUrl
	}
}
