

/*
 * Holds one shared string table and reloads it only when a different language is requested.
 */
namespace GazeSpeaker
{
	public static class Localization
	{
		public static void Load(string language)
		{
			// The comparison is case-sensitive, so a name differing only in case still triggers a
			// reload.
			if (_language == language) return;
			Strings.Load(language.ToLower());
			_language = language;
		}

		//
		// Data
		//

		public static StringsData Strings = new StringsData();
		private static string _language = "";
	}
}
