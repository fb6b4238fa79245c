using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.TagAdapter;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

/// <summary>The preset combo, the conversion after download with the tags entered in the tags dialog, and the tag look-up.</summary>
public class PresetsTests
{
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	static Main NewMain(string config)
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		return new Main();
	}

	static TDelegate Handler<TDelegate>(Main main, string method) where TDelegate : class
	{
		return Delegate.CreateDelegate(typeof(TDelegate), main, typeof(Main).GetMethod(method, Private)) as TDelegate;
	}

	/// <summary>Four silent MPEG-1 layer III frames: a file the tags can be written into.</summary>
	static string Mp3Data(string path)
	{
		File.WriteAllBytes(path, Enumerable.Range(0, 4).SelectMany(i => new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413])).ToArray());
		return path;
	}

	[Fact]
	public void The_combo_holds_the_shipped_presets_and_the_chosen_one_comes_back_after_a_restart()
	{
		string config = NewFolder();
		using (Main main = NewMain(config))
		{
			main.Show();
			ComboBox combo = Field<ComboBox>(main, "comboBoxPresets");
			Assert.Equal(PresetCollection.Load("Conversion").Presets.Select(p => p.Name),
				combo.Items.Cast<ComboBoxItem<Preset>>().Select(i => i.Value.Name));
			Assert.Equal(0, combo.SelectedIndex);
			combo.SelectedIndex = 2;
			Assert.Equal(".mp4", ((Preset)Call(main, "GetSelectedPreset")).Extension);
			main.Close();
		}
		// Read back as the window is made; showing it would set the first row again here, as the test host's command
		// line has arguments (Main.StartupSettings's ApplyStartupSettings does that when no preset is named there).
		using (Main main = NewMain(config))
			Assert.Equal(2, Field<ComboBox>(main, "comboBoxPresets").SelectedIndex);
	}

	[Fact]
	public void A_saved_preset_row_past_the_end_of_the_list_falls_back_to_the_first()
	{
		using (Main main = NewMain(NewFolder()))
		{
			ComboBox combo = Field<ComboBox>(main, "comboBoxPresets");
			combo.SelectedIndex = -1;
			main.GetProvider().set(Defs.PN.LastPresetIndex.ToString(), 5);
			Call(main, "LoadPresetSelection");
			Assert.Equal(0, combo.SelectedIndex);
		}
	}

	[Fact]
	public void A_downloaded_item_is_converted_to_the_chosen_preset_with_the_tags_entered_in_the_tags_dialog()
	{
		string output = NewFolder();
		using (Main main = NewMain(NewFolder()))
		{
			main.Show();
			main.GetProvider().set(Defs.PN.OutputFolder.ToString(), output);
			// The combo's first row, chosen at start: its preset has gone to the converter.
			Preset preset = (Preset)Call(main, "GetSelectedPreset");
			Assert.Equal("MP3 audio", preset.Name);

			// A downloaded item with the default tags that Main.ItemControl gives it.
			ConversionInfo tags = new ConversionInfo { Title = "Song", Track = 1 };
			DliItemInfo info = new DliItemInfo { OutputFileNameAfterDownloading = Mp3Data(Path.Combine(NewFolder(), "Song.download")),
				ConvItem = new ConversionItem("", "", tags, null, new TagsFormStateData()) };
			DliItem item = new DliItem("file:///videos/song.webm") { Title = "Song", State = DliItem.ItemState.Downloading, UserData = info };
			Field<AlnoZa.Controls.Dl2View>(main, "downloadView").Items.Add(item);

			// The tags dialog: an artist and an album are typed in.
			TagsFormStateData state;
			bool ok = false;
			Answering(dialog =>
			{
				dialog.Controls.Find("artistBox", false)[0].Text = "Band";
				dialog.Controls.Find("albumBox", false)[0].Text = "Album";
				((Button)dialog.Controls.Find("okButton", false)[0]).PerformClick();
			}, () => ok = ((TagsForm)Call(main, "GetTagsForm")).ShowModal(main, new List<ConversionInfo> { tags }, out state, null, true));
			Assert.True(ok);

			// The converter as Main.DownloadCompleted makes it and gives it the downloaded file.
			MediaConverter converter = new MediaConverter(AlnoZa.AppFx.DvsMain.Log);
			converter.completedEventHandler = Handler<MediaConverter.OnCompletedEventHandler>(main, "converterCompletedCallback");
			converter.progressEventHandler = Handler<MediaConverter.OnProgressEventHandler>(main, "OnProgress");
			converter.errorEventHandler = Handler<MediaConverter.OnErrorEventHandler>(main, "OnError");
			converter.outputNameChanged = (data, name) => ((DliItemInfo)data).OutputFileNameAfterConversion = name;
			converter.conversionStartEventHandler = (id, data) => ((DliItemInfo)data).ConversionId = id;
			// The name Main.DownloadCompleted builds comes from hidden formats here; it is given without extension and gets the preset's.
			info.OutputFileNameAfterConversion = Path.Combine(output, item.Title);
			converter.addTask(info.OutputFileNameAfterDownloading, info.OutputFileNameAfterConversion, info, preset.AudioFormat == -2, true);

			// The converter's thread tells the completion before it ends, so both are waited for.
			for (DateTime end = DateTime.Now.AddSeconds(20); (item.State != DliItem.ItemState.Completed || !converter.isFinished) && DateTime.Now < end;)
				Application.DoEvents();
			Assert.Equal(DliItem.ItemState.Completed, item.State);
			Assert.True(converter.isFinished);
			Assert.Equal(new[] { Path.Combine(output, "Song.mp3") }, Directory.GetFiles(output));
			Assert.Equal(Path.Combine(output, "Song.mp3"), info.OutputFileNameAfterConversion);

			using (TagLib.File file = TagLib.File.Create(Path.Combine(output, "Song.mp3")))
			{
				Assert.Equal("Song", file.Tag.Title);
				Assert.Equal(new[] { "Band" }, file.Tag.Performers);
				Assert.Equal("Album", file.Tag.Album);
			}
			main.Close();
		}
	}

	[Fact]
	public void Getting_the_tags_of_a_converted_file_tells_that_none_were_found()
	{
		using (Main main = NewMain(NewFolder()))
		{
			main.Show();
			string file = Mp3Data(Path.Combine(NewFolder(), "Song.mp3"));
			ConversionInfo tags = new ConversionInfo { Title = "Song" };
			ConversionItem convItem = new ConversionItem("", file, tags, null, new TagsFormStateData());

			List<string> messages = new List<string>();
			Answering(dialog =>
			{
				// The wait window closes by itself; the message is read and closed.
				if (dialog is GettingTagsForm)
					return;
				messages.Add(string.Join("|", new[] { dialog.Text }.Concat(MessageText(dialog))));
				dialog.Close();
			}, () => Call(main, "StartTagAnalysis", convItem));

			Assert.Equal(new[] { "Information|No tags were found for this file." }, messages);
			Assert.Equal("Song", tags.Title);
			main.Close();
		}
	}

	[Fact]
	public void Get_tags_looks_up_each_finished_file_and_writes_its_tags_into_the_converted_file()
	{
		using (Main main = NewMain(NewFolder()))
		{
			main.Show();
			string file = Mp3Data(Path.Combine(NewFolder(), "Song.mp3"));
			DliItemInfo info = new DliItemInfo { OutputFileNameAfterDownloading = file,
				ConvItem = new ConversionItem("", file, new ConversionInfo { Title = "Song", Artist = "Band" }, null, new TagsFormStateData()) };
			Field<AlnoZa.Controls.Dl2View>(main, "downloadView").Items.Add(new DliItem("file:///videos/song.webm") { Title = "Song", State = DliItem.ItemState.Completed, UserData = info });

			// The wait window shows until the song-recognition service (its stand-in) has found nothing, then closes by itself.
			Field<ToolStripMenuItem>(main, "getTagsMenuItem").PerformClick();
			using (TagLib.File tagged = TagLib.File.Create(file))
				Assert.Equal(new[] { "Band" }, tagged.Tag.Performers);
			main.Close();
		}
	}

	[Fact]
	public void The_tags_button_writes_the_tags_entered_into_the_selected_rows_converted_file()
	{
		using (Main main = NewMain(NewFolder()))
		{
			main.Show();
			string file = Mp3Data(Path.Combine(NewFolder(), "Song.mp3"));
			DliItemInfo info = new DliItemInfo { OutputFileNameAfterDownloading = file,
				ConvItem = new ConversionItem("", file, new ConversionInfo { Title = "Song" }, null, new TagsFormStateData()) };
			DliItem item = new DliItem("file:///videos/song.webm") { Title = "Song", State = DliItem.ItemState.Completed, UserData = info };
			AlnoZa.Controls.Dl2View view = Field<AlnoZa.Controls.Dl2View>(main, "downloadView");
			view.Items.Add(item);
			view.SelectItem(item);

			Answering(dialog =>
			{
				dialog.Controls.Find("artistBox", false)[0].Text = "Band";
				((Button)dialog.Controls.Find("okButton", false)[0]).PerformClick();
			}, () => Field<Button>(main, "tagsButton").PerformClick());
			// The tags are written on a thread of their own.
			string[] performers = null;
			for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end && (performers == null || performers.Length == 0); Application.DoEvents())
				using (TagLib.File tagged = TagLib.File.Create(file))
					performers = tagged.Tag.Performers;
			Assert.Equal(new[] { "Band" }, performers);
			main.Close();
		}
	}
}
