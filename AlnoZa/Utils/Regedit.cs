using System;
using System.Collections.Generic;
using System.IO;

namespace AlnoZa.Utils
{
	/// <summary>
	/// Values of the family's registry keys. Here they are kept in ~/.config/AlnoZa/registry.txt, one "key\name=value" a
	/// line, for the user (the machine-wide flag is kept alike).
	/// </summary>
	public class Regedit
	{
		readonly string key;

		public enum HKEY { HKEY_CURRENT_USER, HKEY_LOCAL_MACHINE }

		/// <summary>A key of the user's, to set and delete its values.</summary>
		public Regedit(string key) { this.key = key; }

		/// <summary>A key under the root given (kept alike here).</summary>
		public Regedit(HKEY root, string key, bool writable) { this.key = key; }

		public bool ValueExists(string name) { return Read().ContainsKey(key + "\\" + name); }

		public void Open(bool writable) { }

		public void SetValue(string name, string value) { WriteValue(false, key, name, value); }

		public void DeleteValue(string name, bool throwIfMissing)
		{
			Dictionary<string, string> values = Read();
			if (!values.Remove(key + "\\" + name) && throwIfMissing)
				throw new ArgumentException("No value " + name + " in " + key);
			Write(values);
		}

		static string FilePath { get { return Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData), "registry.txt"); } }

		static Dictionary<string, string> Read()
		{
			var values = new Dictionary<string, string>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int eq = line.IndexOf('=');
					if (eq > 0)
						values[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			return values;
		}

		public static int ReadInt(bool machine, string key, string name, int def)
		{
			string value;
			int result;
			return Read().TryGetValue(key + "\\" + name, out value) && int.TryParse(value, out result) ? result : def;
		}

		public static string ReadString(bool machine, string key, string name, string def)
		{
			string value;
			return Read().TryGetValue(key + "\\" + name, out value) ? value : def;
		}

		public static void WriteValue(bool machine, string key, string name, object value)
		{
			Dictionary<string, string> values = Read();
			values[key + "\\" + name] = Convert.ToString(value);
			Write(values);
		}

		static void Write(Dictionary<string, string> values)
		{
			var lines = new List<string>();
			foreach (var kv in values)
				lines.Add(kv.Key + "=" + kv.Value);
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}
}
