using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using static TestSupport;

/// <summary>The popular list, drag and drop, the history clean-up, the loading look and the tray icon (Main.StartupSettings, Main.PopularAndDrop).</summary>
public class PopularAndDropTests
{
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	/// <summary>A Main with its settings in a folder of the test's own (the settings file holds the lines given).</summary>
	static Main NewMain(params string[] settings)
	{
		string folder = Path.Combine(Path.GetTempPath(), "PopularAndDropTests." + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "FreeAllDownload"));
		File.WriteAllLines(Path.Combine(folder, "FreeAllDownload", "settings.txt"), settings);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
		return new Main();
	}

	/// <summary>A list of the download-list store (an internal class): its Items or PopularFormats.</summary>
	static System.Collections.IList QueueList(Main main, string name)
	{
		object queue = Field<object>(main, "downloadQueue");
		MemberInfo member = queue.GetType().GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
		return (System.Collections.IList)(member is FieldInfo ? ((FieldInfo)member).GetValue(queue) : ((PropertyInfo)member).GetValue(queue));
	}

	/// <summary>Runs a control's protected event raiser (OnDragDrop, OnTick, ...), as its event comes from the system.</summary>
	static void Raise(object control, Type declaring, string method, EventArgs e)
	{
		declaring.GetMethod(method, Private, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
	}

	static void Close(Form f) { f.Close(); }

	[Fact]
	public void Popular_menu_edit_resets_to_the_built_in_list_and_a_click_takes_an_item_link_to_AddUrlsToQueue()
	{
		using (Main main = NewMain())
		{
			main.Show();
			Answering(f =>
			{
				if (!(f is ConfigurePopularListForm))
					return;
				((Button)f.Controls["resetButton"]).PerformClick();
				((Button)f.Controls["okButton"]).PerformClick();
			}, () => Field<ToolStripMenuItem>(main, "footerMenuItem").PerformClick());

			// The built-in list's titles and links are hidden strings, so the menu shows their placeholders; the footer stays last.
			ToolStripMenuItem popular = Field<ToolStripMenuItem>(main, "popularMenu");
			List<ToolStripMenuItem> items = popular.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Tag != null).ToList();
			Assert.Equal(6, items.Count);
			Assert.Equal(StringTable.StringTable.Get(18630), items[0].Text);
			Assert.Equal(StringTable.StringTable.Get(18334), ((MediaFormatHelper.PopularListItem)items[0].Tag).Url);
			Assert.Same(Field<ToolStripMenuItem>(main, "footerMenuItem"), popular.DropDownItems[popular.DropDownItems.Count - 1]);
			Assert.Equal(6, QueueList(main, "PopularFormats").Count);

			// A click hands the item's link to AddUrlsToQueue. A built-in link is a placeholder, in which the engine finds no
			// link: nothing is added, silently. A link of a saved list (as the store gives it back) fails the hidden address
			// check there instead, so the "no valid links" notice (captioned Confirm) is shown.
			Assert.Empty(Answering(Close, () => items[0].PerformClick()));
			Call(main, "FillPopularMenu", new List<MediaFormatHelper.PopularListItem> {
				new MediaFormatHelper.PopularListItem("file:///tmp/clip.mp4", "Clip", 0, MediaFormatHelper.PopularListCategory.Popular, null) });
			Assert.Equal(new[] { "Confirm" }, Answering(Close, () => ((ToolStripMenuItem)popular.DropDownItems[0]).PerformClick()));
			Assert.Empty(Field<Dl2View>(main, "downloadView").Items);
			main.Close();
		}
	}

	[Fact]
	public void A_link_dropped_on_the_window_is_taken_as_a_copy_and_goes_to_AddUrlsToQueue()
	{
		using (Main main = NewMain())
		{
			main.Show();
			DataObject data = new DataObject(DataFormats.Text, "file:///tmp/clip.mp4");
			DragEventArgs drag = new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy | DragDropEffects.Link, DragDropEffects.None);
			Raise(main, typeof(Control), "OnDragEnter", drag);
			Assert.Equal(DragDropEffects.Copy, drag.Effect);

			// Text is split into links in AddUrlsToQueue, where the hidden address check stops this one with the notice.
			List<string> notices = Answering(Close, () => Raise(main, typeof(Control), "OnDragDrop", drag));
			Assert.Equal(new[] { "Confirm" }, notices);
			Assert.Empty(Field<Dl2View>(main, "downloadView").Items);
			main.Close();
		}
	}

	[Fact]
	public void A_file_dropped_on_the_list_is_read_as_a_links_file_and_its_links_are_added_without_a_notice()
	{
		using (Main main = NewMain())
		{
			main.Show();
			string file = Path.Combine(Path.GetTempPath(), "PopularAndDropTests." + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "file:///tmp/a.mp4\nfile:///tmp/b.mp4\n");
			Dl2View view = Field<Dl2View>(main, "downloadView");
			DragEventArgs drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 10, 10, DragDropEffects.Copy, DragDropEffects.None);

			List<string> notices = Answering(Close, () => Raise(view, typeof(Control), "OnDragDrop", drag));
			// The file's text is read (and kept as the last pasted text) and added as a nested list: the hidden address
			// check stops its links silently.
			Assert.Empty(notices);
			Assert.Equal(File.ReadAllText(file), Field<string>(main, "lastClipboardText"));
			Assert.Empty(view.Items);
			main.Close();
		}
	}

	[Fact]
	public void History_cleanup_timer_runs_every_day_for_index_0_and_its_tick_clears_the_list()
	{
		using (Main main = NewMain("ClearHistoryIndex=0"))
		{
			Timer cleanup = Field<Timer>(main, "cleanupTimer");
			Assert.True(cleanup.Enabled);
			Assert.Equal(24 * 60 * 60 * 1000, cleanup.Interval);

			DliItem row = new DliItem("file:///tmp/a.mp4") { Title = "a", State = DliItem.ItemState.Ready, UserData = new DliItemInfo() };
			Field<Dl2View>(main, "downloadView").Items.Add(row);
			QueueList(main, "Items").Add(row);
			Raise(cleanup, typeof(Timer), "OnTick", EventArgs.Empty);
			Assert.Empty(Field<Dl2View>(main, "downloadView").Items);
			Assert.Empty(QueueList(main, "Items"));
		}
	}

	[Fact]
	public void Load_timer_tick_ends_the_loading_look_and_a_tray_icon_click_restores_the_window()
	{
		using (Main main = NewMain())
		{
			main.Show();
			Timer load = Field<Timer>(main, "refreshTimer3");
			Field<Panel>(main, "contentPanel").Visible = true;
			load.Start();
			Raise(load, typeof(Timer), "OnTick", EventArgs.Empty);
			Assert.False(Field<Panel>(main, "contentPanel").Visible);
			Assert.False(load.Enabled);

			main.WindowState = FormWindowState.Minimized;
			Raise(Field<NotifyIcon>(main, "trayIcon"), typeof(NotifyIcon), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			Assert.Equal(FormWindowState.Normal, main.WindowState);
			main.Close();
		}
	}
}
