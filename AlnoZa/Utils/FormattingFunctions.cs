namespace AlnoZa.Utils
{
	public static class FormattingFunctions
	{
		/// <summary>True for "true", "yes", "on" (any case) and a non-zero number.</summary>
		public static bool IsTrueValue(string value)
		{
			if (string.IsNullOrEmpty(value))
				return false;
			value = value.Trim().ToLowerInvariant();
			int number;
			if (int.TryParse(value, out number))
				return number != 0;
			return value == "true" || value == "yes" || value == "on";
		}
	
		/// <summary>The text with German umlauts and sharp s written out (ä as ae, ß as ss).</summary>
		public static string ReplaceUmlauts(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			return text.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue").Replace("ß", "ss");
		}

		/// <summary>Reads the width and height out of a size written as Size.ToString() ("{Width=800, Height=470}");
		/// a part that is not there leaves its value as it was.</summary>
		public static void ParseSizeString(string text, ref int width, ref int height)
		{
			width = ReadSizePart(text, "Width=", width);
			height = ReadSizePart(text, "Height=", height);
		}

		static int ReadSizePart(string text, string name, int value)
		{
			int start = string.IsNullOrEmpty(text) ? -1 : text.IndexOf(name);
			if (start < 0)
				return value;
			start += name.Length;
			int end = start;
			while (end < text.Length && (char.IsDigit(text[end]) || (end == start && text[end] == '-')))
				end++;
			int result;
			return int.TryParse(text.Substring(start, end - start), out result) ? result : value;
		}
	}
}
