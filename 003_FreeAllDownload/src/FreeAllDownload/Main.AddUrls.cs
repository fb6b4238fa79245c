/*
 * Turns pasted text into download-list items and sends each one to the native helper `dlhpr`.
 * `AddUrlsToQueue` first pushes current preferences into `dlhpr`. It then takes the addresses from
 * the text, filters them with `IsSupportedUrl` and `ShouldAddUrl`, and registers each with
 * `addJob_raw`. Each item goes to the video helper or, after playlist normalisation, to the
 * playlist helper. A page of embedded links recurses back into the same method with the extracted
 * links. `SetUseCookies` and the `cookieRetryPending` field link the cookie prompt to the registry
 * setting that the add loop re-reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using AlnoZa;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

using Strings = StringTable.StringTable;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Sends the selected preset's audio settings, then its video settings, to `MediaConverter`
		/// and logs both. Nothing happens when no preset is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyConverterPresets() {
			if (Log.IsTraceEnabled)
				Log.Trace(Strings.GetString(9650));

			if (GetSelectedPreset() == null)
				return;

			MediaConverter.setAudioPreset(GetSelectedPreset().AudioFormat, GetSelectedPreset().AudioBitrate, GetSelectedPreset().AudioSampleRate, GetSelectedPreset().AudioChannels);
			MediaConverter.setVideoPreset(GetSelectedPreset().VideoCodec, GetSelectedPreset().Container, GetSelectedPreset().VideoFrameRate, GetSelectedPreset().VideoBitrate, GetSelectedPreset().VideoWidth, GetSelectedPreset().VideoHeight, true);
			Log.Debug((string)FormatWithArray(Strings.GetString(9698), new object[] { GetSelectedPreset().AudioFormat, GetSelectedPreset().AudioBitrate, GetSelectedPreset().AudioSampleRate, GetSelectedPreset().AudioChannels }));
			Log.Debug((string)FormatWithArray(Strings.GetString(9896), new object[] { GetSelectedPreset().VideoCodec, GetSelectedPreset().Container, GetSelectedPreset().VideoFrameRate, GetSelectedPreset().VideoBitrate }));

			if (Log.IsTraceEnabled)
				Log.Trace(Strings.GetString(10082));
		}

		/// <summary>
		/// Only two program IDs depend on the preset combo box having at least one entry. Three
		/// others always return true, and every other ID returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsFeatureEnabledForProgram() {
			int itemCount = GetItemCount(comboBoxPresets);
			Programs.ID programId = Programs.GetProgramID(Id);
			switch (programId) {
			case Programs.ID.FreeYTVDownloaderClassic:
			case Programs.ID.FreeDailymotionDownload:
				return itemCount > 0;
			case Programs.ID.FreeYouTubeToiPhoneConverter:
			case Programs.ID.FreeYouTubeToiPodConverter:
			case Programs.ID.FreeYouTubeToMP3ConverterClassic:
				return true;
			default:
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private DialogResult ShowInfoMessage(string message) {
			string text = (string)GetNoValidUrlsMessage();
			return MessageBoxEx.Show(this, text, GetConfirmText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Runs under `EnterLock` on `cachedState`. The `finally` block always restores list
		/// refreshing and releases the lock, including on the early returns inside the loop.
		/// `isNested` marks a recursive call made for embedded links, and it suppresses the final
		/// "no valid addresses" message.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddUrlsToQueue(string text, bool isNested, bool forceVideo = false, bool checkDuplicates = true, bool trackProcessing = false, bool appendToEnd = false) {
			if (Log.IsDebugEnabled)
				Log.Debug(Strings.GetString(10130));

			if (IsNullOrEmptyText(text))
				return;

			int maxVideoCount = GetProvider().getInt(PreferenceKeys.MaxVideoCountForPlaylist.ToString());
			// Without activation the playlist video limit is fixed at 20, whatever the stored
			// preference says.
			if (!m_bActivated)
				maxVideoCount = 20;

			dlhpr.setProperty(dlhpr.s_pszConfig_videoCountLimitForPlaylists, maxVideoCount.ToString());

			int presetIndex = GetProvider().getInt(Defs.PN.LastPresetIndex.ToString());
			dlhpr.setProperty(dlhpr.s_pszConfig_instagramType, presetIndex.ToString());

			bool show3DFormats = GetProvider().Get(PreferenceKeys.Show3DFormats.ToString(), false);
			dlhpr.setProperty(dlhpr.s_pszConfig_optionsShow3DFormats, show3DFormats ? Strings.GetString(10166) : Strings.GetString(10160));

			IList<string> urls = ParseUrlsFromText(text);
			if (urls == null)
				return;

			object syncRoot;
			EnterLock(syncRoot = cachedState);
			try {
				// Per-item refreshes are suspended while items are added. The flag is set back to
				// true at the end, on every return path.
				downloadView.RefreshUpdateOnItemCountChanged = false;
				DliItem lastItem = null;
				bool noneAdded = true;
				bool hasInvalidUrl = false;
				for (int i = 0; i < GetListCount(urls); i++) {
					string url = urls[i];
					if (!IsUrlShortEnough(url)) {
						// Keeps at most the first 70 characters for the message. For example, a
						// 100-character address shows 70 characters plus a suffix, while one of 70
						// or fewer characters is shown whole with no suffix.
						string shortUrl = (string)SubstringRange(url, 0, GetMinimum(GetTextLength(url), 70));
						if (GetTextLength(shortUrl) != GetTextLength(url))
							shortUrl = (string)ConcatText(shortUrl, Strings.GetString(10172));

						ShowMessageWithCaption(FormatFourValues(Strings.GetString(10182), shortUrl, GetTooManyVideosMessage(), GetChooseVideosMessage()), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else if (!IsSupportedUrl(url)) { hasInvalidUrl = true; }
					else if (!checkDuplicates || ShouldAddUrl(url)) {
						DliItem item = null;
						// If creating or inserting the item throws, only this address is skipped;
						// the loop continues with the next one.
						try {
							item = CreateItem(url);
							if (appendToEnd)
								downloadView.Items.Add(item);
							else
								downloadView.Items.Insert(item);

							if (trackProcessing)
								processingItems.Add(item);
						}
						catch (Exception ex) { downloadView.Refresh(); ShowMessage(GetExceptionMessage(ex)); continue; }

						uint bufferSize = 4000;
						StringBuilder buffer = new StringBuilder((int)bufferSize);
						int urlType = 0;
						uint urlSubtype = 0;
						DliItemInfo info = item.UserData as DliItemInfo;
						uint jobId = 0;
						// The native call writes the resolved address into the 4000-character
						// buffer and fills the type, subtype and job ID through `ref`.
						int result = dlhpr.addJob_raw(item.Url, buffer, bufferSize, ref urlType, ref urlSubtype, ref jobId);
						if (result != 0) {
							Log.Info((string)ConcatObjects(new object[] { Strings.GetString(10212), urlType, Strings.GetString(10286), urlSubtype }));
							int retryCode = 100014;
							// Only this one result code gets a single retry; every other non-zero
							// code goes straight to the failure branch.
							if (result == retryCode) {
								result = dlhpr.addJob_raw(item.Url, buffer, bufferSize, ref urlType, ref urlSubtype, ref jobId);
								if (result != 0)
									Log.Error((string)FormatValue(Strings.GetString(10312), result));

							}

							// On failure the item is kept in the list, marked Failed with the
							// native code, and the whole batch stops here. Later addresses are not
							// processed.
							if (Log != null && result != 0) {
								Log.Error((string)FormatValue(Strings.GetString(10370), result));
								info.LastError = (uint)result;
								info.DownloadSpeed = 0.0;
								ForwardNativeCall(item, info.LastError, GetDownloadingErrorMessage());
								item.State = DliItem.ItemState.Failed;
								downloadView.Refresh(true);
								UpdateEmptyState();
								return;
							}
						}

						string resolvedUrl = buffer.ToString();
						buffer = new StringBuilder((int)bufferSize);
						// Type 8192 means a page of embedded links. The item is removed, and the
						// extracted links are added by a nested call with duplicate checks on,
						// appended at the end. The return afterwards means the remaining addresses
						// of this batch are not processed.
						if (urlType == 8192) {
							SetControlCursor(this, GetWaitCursor());
							dlhpr.parsePageWithEmbeddedLinks(resolvedUrl, buffer, bufferSize);
							SetControlCursor(this, GetDefaultCursor());
							string embeddedLinks = buffer.ToString();
							RemoveItem(item, false);
							if (IsNullOrEmptyText(embeddedLinks)) { hasInvalidUrl = true; continue; }
							AddUrlsToQueue(embeddedLinks, true, false, true, false, true);
							return;
						}

						item.Url = resolvedUrl;
						lastItem = item;
						SetControlCursor(this, GetWaitCursor());
						// The loop runs only for type -7 while the shared cookie setting reads 0;
						// an absent value defaults to 1 and exits at once. Answering Yes writes 1,
						// waits 1.5 seconds, and the next pass reads 1 and exits. Any other answer
						// also exits.
						while (true) {
							if (cookieRetryPending) cookieRetryPending = false;
							if (urlType != -7) break;
							bool useCookies = Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), 1) != 0;
							if (useCookies) break;
							DialogResult answer = ShowMessageWithCaption(ReplaceText(GetUseCookiesMessage(), Strings.GetString(10426), Strings.GetString(10434)), GetInformationText(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
							if (answer != DialogResult.Yes) break;
							SetUseCookies(true);
							SleepThread(1500);
						}

						SetControlCursor(this, GetDefaultCursor());
						info.OriginalUrl = url;
						info.UrlType = urlType;
						info.Id = jobId;
						if (!IsNullOrEmptyText(resolvedUrl) && IsNotEqualText(resolvedUrl, info.OriginalUrl)) {
							item.Url = resolvedUrl;
							Log.Info((string)ConcatText(Strings.GetString(10440), item.Url));
						}

						// Types -1, -2 and -3 fail the item with code 1000. An existing error
						// message is kept; otherwise it is looked up from that code, falling back
						// to a generic "no video" text.
						if (urlType == -3 || urlType == -2 || urlType == -1) {
							info.LastError = 1000;
							if (IsNullOrEmptyText(info.LastErrorMessage)) {
								string errorMessage = (string)ResolveNativeValue(info.LastError);
								if (IsNullOrEmptyText(errorMessage))
									errorMessage = (string)GetNoVideoToDownloadMessage();

								info.LastErrorMessage = errorMessage;
							}

							ForwardNativeCall(item, info.LastError, GetUrlNotSupportedMessage());
							item.State = DliItem.ItemState.Failed;
						}
						else {
							// The choice between video and playlist works like this. With
							// `forceVideo` the item is always a video. A playlist-type address
							// with subtype 1 becomes a playlist only when `PasteVideoAsPlaylist`
							// is true, after the optional prompt. Any other playlist type becomes
							// a playlist, and a non-playlist type becomes a video.
							bool addAsVideo = forceVideo;
							if (!addAsVideo) {
								bool isPlaylistType = IsSupportedUrlType((dlhpr_extern.UrlType)info.UrlType);
								if (isPlaylistType && urlSubtype == 1) {
									bool askToPaste = GetProvider().getBool(PreferenceKeys.AskToPastePlaylist.ToString());
									Log.Debug((string)FormatValue(Strings.GetString(10490), askToPaste));
									if (GetProvider().getBool(PreferenceKeys.AskToPastePlaylist.ToString()))
										ConfirmPlaylistPaste(item.Url);

									addAsVideo = !GetProvider().getBool(PreferenceKeys.PasteVideoAsPlaylist.ToString());
								}
								else
									addAsVideo = !isPlaylistType;

							}

							if (addAsVideo) {
								item.Kind = DliItem.ItemKind.Video;
								GetVideoDownloadHelper().AddTask(item, VideoDownloadHelper.Mode.Detect, 0);
							}
							else {
								bufferSize = 4000;
								buffer = new StringBuilder((int)bufferSize);
								int playlistType = urlType;
								int playlistSubtype = (int)urlSubtype;
								int normalizeResult = dlhpr.normalizePlaylistUrl(jobId, item.Url, ref playlistType, ref playlistSubtype, buffer, bufferSize);
								// On success the normalised address, type and subtype replace the
								// stored ones. On failure only the original subtype is kept.
								// `OriginalUrlSubtype` always keeps the value first returned by
								// `addJob_raw`.
								if (normalizeResult == 0) {
									item.Url = buffer.ToString();
									info.UrlType = playlistType;
									info.UrlSubtype = playlistSubtype;
								}
								else
									info.UrlSubtype = (int)urlSubtype;

								info.OriginalUrlSubtype = (int)urlSubtype;
								item.Kind = DliItem.ItemKind.Playlist;
								item.State = DliItem.ItemState.Opening;
								GetPlaylistDownloadHelper().AddTask(info.Id, item.Url, info.UrlType, playlistSubtype);
							}
						}

						// Reached for each address that got past `addJob_raw`, including items
						// marked Failed above, so they count as added.
						noneAdded = false;
						SetBuilderLength(buffer, 0);
						SetBuilderCapacity(buffer, 0);
						buffer = null;
						if (Log != null) {
							UpdateEmptyState();
							RefreshToolbarState();
						}
						else
							CloseForm(this);

					}
				}
				CollectGarbage();
				// The message appears only when nothing was added, at least one address was
				// rejected as unsupported, and this is not a nested call. If nothing was added and
				// nothing was rejected, the list is simply refreshed.
				if (noneAdded) {
					if (hasInvalidUrl && !isNested) {
						ShowInfoMessage("");
						return;
					}
				}

				downloadView.RefreshUpdateOnItemCountChanged = true;
				// Scrolls to the top and then selects the last item added, if there is one.
				downloadView.Position = 0.0f;
				downloadView.Refresh(true);
				if (lastItem != null) {
					downloadView.SelectItem(lastItem);
					downloadView.Refresh(true);
				}

				if (Log != null) {
					Log.Debug(Strings.GetString(10536));
				}
			}
			finally { downloadView.RefreshUpdateOnItemCountChanged = true; ExitLock(syncRoot); }
		}

		/// <summary>
		/// Puts the text after the last '/' into a template. For example, "a/b/c.mp4" passes
		/// "c.mp4".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFileNameFromUrl(string url) {
			return (string)FormatTemplate(Strings.GetString(10566), SubstringFrom(url, LastIndexOfChar(url, '/') + 1));
		}

		/// <summary>
		/// A rough shape check. The text needs at least 5 characters, the separator must first
		/// appear at index 3 or later, and at least 2 characters must remain from there. For
		/// example, length 10 with the separator at index 4 gives 10 − 4 = 6 and passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsSupportedUrl(string url) {
			if (GetTextLength(url) < 5)
				return false;

			int separatorIndex = IndexOfText(url, Strings.GetString(10614));
			if (separatorIndex < 3)
				return false;

			return GetTextLength(url) - separatorIndex >= 2;
		}

		/// <summary>
		/// Scans the list for an item with the same address, skipping items that are also in
		/// `downloadQueue`. At the first other match the user is asked, and the stored
		/// `PasteAddedUrls` preference decides. With no match the address is always accepted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldAddUrl(string url) {
			if (Log.IsDebugEnabled)
				Log.Debug(Strings.GetString(10620));

			IEnumerator enumerator = (IEnumerator)GetItemsEnumerator(downloadView.Items);
			try {
				while (MoveToNextItem(enumerator)) {
					DliItem item = (DliItem)GetCurrentItem(enumerator);
					if (!IsEqualText(url, item.Url))
						continue;

					if (downloadQueue.Items.IndexOf(item) >= 0)
						continue;

					ConfirmAddedUrls(url, item.Title);
					return GetProvider().getBool(PreferenceKeys.PasteAddedUrls.ToString());
				}
			}
			finally {
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
					DisposeObject(disposable);
			}

			return true;
		}

		/// <summary>
		/// Setting `cookieRetryPending` is what the cookie loop in `AddUrlsToQueue` clears on its
		/// next pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetUseCookies(bool useCookies) {
			Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), useCookies ? 1 : 0);
			cookieRetryPending = true;
		}

		/// <summary>
		/// Splits on four separators, trims each part and drops parts that become empty. It returns
		/// false only when the split yields no parts at all. Text made of whitespace between
		/// separators returns true with an empty list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TrySplitUrls(string text, out IList<string> urls) {
			urls = new List<string>();
			string[] parts = (string[])SplitText(text, new string[] { Strings.GetString(10668), Strings.GetString(10692), Strings.GetString(10706), Strings.GetString(10718) }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length <= 0)
				return false;

			foreach (string part in parts) {
				string url = (string)TrimText(part);
				if (!IsNullOrEmptyText(url))
					urls.Add(url);
			}

			return true;
		}
	}
}
