namespace AlnoZa.RockIdHelper
{
	/// <summary>Looks up the tags of a song file with the song-recognition service.</summary>
	public class RockIdHelper
	{
		/// <summary>
		/// Asks the service about the file and puts the answer's entries into tokens. Returns the service's code: 0 found,
		/// 1287 the service failed, 1288 and 1289 the file could not be looked at, any other no song found.
		/// </summary>
		public int Analyze(string path, DictHelper tokens)
		{
			return AlnoZa.RockIdService.RockIdService.Identify(path, tokens.Entries);
		}
	}
}
