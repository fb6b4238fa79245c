// Stand-in for the song-recognition service that AlnoZa.RockIdHelper asks for the tags of a song. It identifies
// nothing and reaches no network: a file it can read gets the service's "not found" answer, one it can't the
// "file can't be read" answer; it fills in no entry.
using System.Collections.Generic;
using System.IO;

namespace AlnoZa.RockIdService
{
	public static class RockIdService
	{
		/// <summary>The service's answers: the song was identified, the service failed, the file can't be read, no song was found.</summary>
		public const int Found = 0, ServiceError = 1287, FileUnreadable = 1288, NotFound = 1290;

		/// <summary>Identifies the song in the file, filling entries (artist, track, release, ...) when found.</summary>
		public static int Identify(string path, IDictionary<string, string> entries)
		{
			try
			{
				using (File.OpenRead(path)) { }
			}
			catch (IOException) { return FileUnreadable; }
			catch (System.UnauthorizedAccessException) { return FileUnreadable; }
			return NotFound;
		}
	}
}
