using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

/// <summary>What the test classes share: private members reached as the program reaches them, a folder of the test's
/// own, waiting while the windows handle their messages, and a timer that answers the dialogs.</summary>
static class TestSupport
{
	const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

	internal static T Field<T>(object owner, string name) { return (T)owner.GetType().GetField(name, Private).GetValue(owner); }

	/// <summary>The text of a message box window.</summary>
	internal static IEnumerable<string> MessageText(Form box)
	{
		FieldInfo text = box.GetType().GetField("msgbox_text", Private);
		return text == null ? box.Controls.OfType<Label>().Select(l => l.Text) : new[] { (string)text.GetValue(box) };
	}

	/// <summary>Calls a private method; what it throws comes out as it is.</summary>
	internal static object Call(object owner, string method, params object[] args)
	{
		try { return owner.GetType().GetMethod(method, Private).Invoke(owner, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
	}

	internal static string NewFolder()
	{
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Tests." + Guid.NewGuid().ToString("N"))).FullName;
	}

	/// <summary>A Main with its settings in the folder given and its downloads going to out/ there, not shown yet.</summary>
	internal static FreeAllDownload.Main NewMainWithOutputFolder(string folder)
	{
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
		FreeAllDownload.Main main = new FreeAllDownload.Main();
		main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString(), Path.Combine(folder, "out"));
		return main;
	}

	/// <summary>A menu's items are brought up to date as the program does it, when the menu opens.</summary>
	internal static void Open(object main, string menu)
	{
		typeof(ToolStripMenuItem).GetMethod("OnDropDownShow", Private).Invoke(Field<ToolStripMenuItem>(main, menu), new object[] { EventArgs.Empty });
	}

	/// <summary>Lets the windows handle their messages (the helper's events come through them) until the test holds.</summary>
	internal static bool WaitFor(Func<bool> done, int seconds = 20)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done() && watch.Elapsed.TotalSeconds < seconds)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(20);
		}
		return done();
	}

	/// <summary>Runs the action while a timer hands each modal window that shows to answer, once each; their captions.</summary>
	internal static List<string> Answering(Action<Form> answer, Action action)
	{
		var answered = new HashSet<Form>();
		var captions = new List<string>();
		using (Timer timer = new Timer { Interval = 200 })
		{
			timer.Tick += (s, e) =>
			{
				foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
					if (answered.Add(dialog))
					{
						captions.Add(dialog.Text);
						answer(dialog);
					}
			};
			timer.Start();
			action();
		}
		return captions;
	}
}
