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
	}
}
