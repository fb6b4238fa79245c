using AlnoZa.AppFx;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>The playlist dialog while it is open (main.16's EnsurePlaylistForm makes it, UpdateItemCounts disposes it).</summary>
		PlaylistForm playlistForm;
	}
}
