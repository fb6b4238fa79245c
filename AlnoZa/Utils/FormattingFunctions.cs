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
	}
}
