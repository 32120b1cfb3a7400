using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Windows;

namespace GazeSpeaker
{
	public class Version
	{
		public int No { get; set; }
        public string Id { get; set; }
        public string Date { get; set; }
        public string File { get; set; }
        public string Comments { get; set; }
    }

    public static class VersionUpdates
    {
        public const int CurrentNumber = 1156;
        public const string CurrentVersion = "1.5.6";
        public const string Copyright = "© 2020 eyetalk.example";

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static Version Update = new Version();
        public static bool ToggleFeatureQuiz = true;
        public static Visibility ToggleFeatureVisible = Visibility.Visible;

        public static bool Read(Stream stream)
        {
            bool result = false;
            try
            {
                XmlTextReader xml = new XmlTextReader(stream);
                // With no resolver, external resources such as DTDs are not fetched while reading.
                xml.XmlResolver = null;
                // If several Version elements appear, later attribute values overwrite earlier
                // ones in Update.
                while (xml.Read())
                {
                    if (xml.NodeType == XmlNodeType.Element)
                        if (xml.Name == "Version")
                            while (xml.MoveToNextAttribute())
                                switch (xml.Name)
                                {
                                    case "Id": Update.Id = xml.Value; break;
                                    case "No": Update.No = Utilities.IntParse(xml.Value); break;
                                    case "Date": Update.Date = xml.Value; break;
                                    case "Comments": Update.Comments = xml.Value; break;
                                    case "File": Update.File = xml.Value; break;
                                    default: log.Error("unexpected tag in load xml" + xml.Name); break;
                                }
                }
				// Example: No="1157" returns true against 1156, while 1156 or lower returns false.
				// If an exception occurs, result stays false.
				if (Update.No > CurrentNumber) result = true;
            }
            catch (Exception e)
            {
                log.Error("read", e);
            }
            return result;
        }
    }
}
