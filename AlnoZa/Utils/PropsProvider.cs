using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AlnoZa.Utils
{
	/// <summary>
	/// The program's settings. Values registered with addStorableValue are kept between runs in a file of
	/// "key=value" lines; other values live only while the program runs.
	/// </summary>
	public class PropsProvider : IPropsSaveToHelper
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly List<string> storable = new List<string>();

		public string FilePath { get; private set; }

		/// <summary>Values that live only in memory, filled by a reader (none: an empty set).</summary>
		public PropsProvider(IPropsReader reader)
		{
			if (reader != null)
				reader.ReadInto(this);
		}

		public PropsProvider(string filePath)
		{
			FilePath = filePath;
			if (!File.Exists(filePath))
				return;
			foreach (string line in File.ReadAllLines(filePath))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					values[line.Substring(0, eq)] = line.Substring(eq + 1);
			}
		}

		/// <summary>A value read from the file is kept; it takes the type of the default. A new key gets the default.</summary>
		public void addStorableValue(string key, object defaultValue)
		{
			if (!storable.Contains(key))
				storable.Add(key);
			object value;
			if (!values.TryGetValue(key, out value))
				values[key] = defaultValue;
			else if (value is string && defaultValue != null && !(defaultValue is string))
			{
				try { values[key] = Convert.ChangeType(value, defaultValue.GetType(), CultureInfo.InvariantCulture); }
				catch (Exception) { values[key] = defaultValue; }
			}
		}

		public void set(string key, object value) { values[key] = value; }

		/// <summary>The keys that are saved, in the order they were registered.</summary>
		public IList<string> StorableKeys { get { return storable; } }

		/// <summary>The value as text (empty for none).</summary>
		public string getAsString(string key)
		{
			object value;
			return values.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : "";
		}

		public bool containsKey(string key) { return values.ContainsKey(key); }

		public bool ContainsKey(string key) { return containsKey(key); }

		public T get<T>(string key) { return get(key, default(T)); }

		public T get<T>(string key, T def)
		{
			object value;
			if (!values.TryGetValue(key, out value) || value == null)
				return def;
			if (value is T)
				return (T)value;
			try { return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
			catch (Exception) { return def; }
		}

		public T Get<T>(string key, T def) { return get(key, def); }

		public bool getBool(string key) { return get<bool>(key); }

		public int getInt(string key) { return get<int>(key); }

		public string getString(string key) { return get<string>(key); }

		/// <summary>Writes the storable values to the file.</summary>
		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			List<string> lines = new List<string>();
			foreach (string key in storable)
				lines.Add(key + "=" + Convert.ToString(values[key], CultureInfo.InvariantCulture));
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}
}
