using System.Collections.Generic;
using System.IO;

namespace AlnoZa.Utils
{
	/// <summary>
	/// The program's fixed properties (edition flags, lists, title), read from "key=value" lines of a file that
	/// comes with the program. A missing file or key gives no value.
	/// </summary>
	public class PropMan
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public PropMan(string filePath)
		{
			if (!File.Exists(filePath))
				return;
			foreach (string line in File.ReadAllLines(filePath))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}

		public string this[string key]
		{
			get { string value; return values.TryGetValue(key, out value) ? value : null; }
		}

		public bool ContainsKey(string key) { return values.ContainsKey(key); }

		public object GetObject(string key) { return this[key]; }
	}
}
