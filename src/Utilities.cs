/*
 * Gathers static helpers used across the program. The Directory getters build folder paths from
 * the application base directory or from the local and shared data directories in GazeConfig.
 * Lenient parsers turn settings strings into numbers, booleans, brushes, fonts and alignments, and
 * fall back to a default instead of throwing. Encrypt and Decrypt derive the same AES key and IV
 * from a built-in passphrase and salt, so Decrypt reverses Encrypt.
 */
using System;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.Windows.Media;
using log4net;
using System.Reflection;
using System.Windows.Media.Effects;
using System.Text;
using System.Speech.Synthesis;



namespace GazeSpeaker
{
	/// <summary>
	/// All std functions (s : Strings, d : dates, b : boolean, i : int, o : objects etc..
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// The catch blocks that log use this logger to record a failed lookup, parse or cipher
		/// step.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public const string DirectoryHtml = "Html/";

		/// <summary>
		/// Relative paths such as these resolve against the process working directory, unlike the
		/// ones built on the base directory or on GazeConfig folders.
		/// </summary>
		public static string DirectoryGridsSystem { get { return "grids/"; } }
        public static string DirectoryGridsGlobal { get { return "grids/global/"; } }
        /// <summary>
        /// Each getter rebuilds its string on every read, so it follows the current GazeConfig
        /// value. Every path ends with a slash, so a file name can be appended directly.
        /// </summary>
        public static string DirectoryQuizMedia { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "media/images/"; } }
        public static string DirectoryQuizSystem { get { return "quiz/"; } }
        public static string DirectoryModelNotes { get { return "languages/notes/"; } }
		public static string DirectoryFrames { get { return AppDomain.CurrentDomain.BaseDirectory + "frames/"; } }
        public static string DirectoryThemes { get { return AppDomain.CurrentDomain.BaseDirectory + "themes/"; } }
        public static string DirectoryMedia { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "media/"; } }
        /// <summary>
        /// These build on DirectoryMedia, so images, videos, albums, objects and balls all sit
        /// under the local media folder.
        /// </summary>
        public static string DirectoryImages { get { return DirectoryMedia + "images/"; } }
        public static string DirectoryVideos { get { return DirectoryMedia + "videos/"; } }
        public static string DirectoryTrainingImages { get { return DirectoryMedia + "albums/zoom/"; } }
        public static string DirectoryObjects { get { return DirectoryMedia + "objects/"; } }
        public static string DirectoryBalls { get { return DirectoryMedia + "balls/"; } }
        public static string DirectoryCalibration { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "calibration/"; } }
        public static string DirectoryEmails { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "emails/"; } }
        public static string DirectorySessions { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "sessions/"; } }
        public static string DirectoryTemp { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "temp/"; } }
        public static string DirectoryUpdates { get { return GazeConfig.GazeSpeakerLocalDataDirectory + "updates/"; } }
        /// <summary>
        /// The folders from here to the end of the list live under the shared data directory rather
        /// than the local one.
        /// </summary>
        public static string DirectoryUserMedia { get { return GazeConfig.GazeSpeakerSharedDataDirectory + "mymedia/"; } }
        public static string DirectoryQuizUser { get { return GazeConfig.GazeSpeakerSharedDataDirectory + "quiz/"; } }

        public static string DirectoryContacts { get { return GazeConfig.GazeSpeakerSharedDataDirectory + "contacts/"; } }
        public static string DirectoryUserImages { get { return DirectoryUserMedia + "images/"; } }
        public static string DirectoryNotes { get { return GazeConfig.GazeSpeakerSharedDataDirectory + "notes/"; } }
        public static string DirectoryGridsUser { get { return GazeConfig.GazeSpeakerSharedDataDirectory + "grids/"; } }
		public static string DirectoryUserData { get { return GazeConfig.GazeSpeakerSharedDataDirectory + "users/"; } }

		/// <summary>
		/// Prefers the user's copy. For path "animals/" and file "cat.png" it returns
		/// DirectoryUserImages + "animals/cat.png" when that file exists. Otherwise it returns the
		/// path under DirectoryImages without checking that this file exists. An exception is
		/// logged and gives an empty string.
		/// </summary>
		public static string FindImage(string path, string file)
		{
			string s = "";
			try
			{
                s = DirectoryUserImages + path + file;
				if (File.Exists(s))
					return s;
                return DirectoryImages + path + file;
			}
			catch (Exception e) { Utilities.log.Error("findImage : " + path + file, e); return ""; }
		}

		public static int IntParse(string s)
		{
			try
			{
				int i;
				// TryParse leaves i at 0 on failure, so null, empty, "12a" or an overflowing
				// "3000000000" all return 0, while "42" returns 42.
				Int32.TryParse(s, out i);
				return i;
			}
			catch (Exception e) { Utilities.log.Error("int parse : " + s, e); return 0;} 
		}

        public static long LongParse(string s)
        {
            try
            {
                long i;
                // Same rule as IntParse with 64-bit range: unparsable or overflowing input returns
                // 0.
                Int64.TryParse(s, out i);
                return i;
            }
            catch (Exception e) { Utilities.log.Error("long parse : " + s, e); return 0; }
        }

        public static double DoubleParse(string s)
        {
            try
            {
                // Spaces are removed and commas become points before an invariant-culture parse,
                // so "1 234,5" becomes "1234.5" and gives 1234.5. "1,234.5" becomes "1.234.5",
                // which does not parse and returns 0 through the catch. Null also lands in the
                // catch.
                string d = s.Replace(" ", "").Replace(",", ".");
                return double.Parse(d, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e) { Utilities.log.Error("double parse : " + s, e); return 0; }
        }

        public static bool BoolParse(string s)
        {
            // Only the exact strings "False" and "false" give false. Anything else, including
            // null, empty, "FALSE" or "0", gives true.
            if (s == "False" || s == "false")
                return false;
            return true;
        }

        public static Brush BrushParse(string s)
        {
            BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
            try
            {
                // Accepts what BrushConverter accepts, such as a color name or "#RRGGBB". Any
                // exception falls back to a white brush, and nothing is logged.
                return (Brush)brushConverter.ConvertFromString(s);
            }
            catch
            {
                return (Brush)brushConverter.ConvertFromString("#FFFFFF");
            }
        }

        public static FontFamily FontFamilyParse(string s)
        {
            FontFamilyConverter fontFConverter = new FontFamilyConverter();
            try
            {
                // An unconvertible value falls back to Arial without logging.
                return (FontFamily)fontFConverter.ConvertFromString(s);
            }
            catch
            {
                return (FontFamily)fontFConverter.ConvertFromString("Arial");
            }
        }

        public static FontWeight FontWeightParse(string s)
        {
            FontWeightConverter fontWConverter = new FontWeightConverter();
            try
            {
                // "Bold" and similar names convert; anything the converter rejects gives Normal.
                return (FontWeight)fontWConverter.ConvertFromString(s);
            }
            catch
            {
                return (FontWeight)fontWConverter.ConvertFromString("Normal");
            }
        }

        public static HorizontalAlignment AlignementParse(string s)
        {
            try
            {
                // Matching ignores case. Any text other than "right" or "center", including empty,
                // gives Left. Null throws on ToLower and is caught, which also gives Left.
                if (s.ToLower() == "right")
                    return HorizontalAlignment.Right;
                if (s.ToLower() == "center")
                    return HorizontalAlignment.Center;
                else
                    return HorizontalAlignment.Left;
            }
            catch (Exception e) { Utilities.log.Error("int parse : " + s, e); return HorizontalAlignment.Left; }
        }

        public static VerticalAlignment VerticalAlignementParse(string s)
        {
            try
            {
                // Any text other than "top" or "center" gives Bottom. Null instead reaches the
                // catch and gives Center, so the fallback depends on whether the input is null.
                if (s.ToLower() == "top")
                    return VerticalAlignment.Top;
                if (s.ToLower() == "center")
                    return VerticalAlignment.Center;
                else
                    return VerticalAlignment.Bottom;
            }
            catch (Exception e) { Utilities.log.Error("int parse : " + s, e); return VerticalAlignment.Center; }
        }

        /// <summary>
        /// https://stackoverflow.com/questions/36305055/encrypt-decrypt-in-c-sharp
        /// </summary>
        /// <param name="clearText"></param>
        /// <returns></returns>
        public static string Encrypt(string clearText)
        {
            // Encodes the text as UTF-16, encrypts it with AES, and returns the ciphertext as
            // Base64. On any exception it logs and returns the input unchanged, so the return
            // value alone does not show whether encryption happened.
            try
            {
                string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
                byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
                using (System.Security.Cryptography.Aes encryptor = System.Security.Cryptography.Aes.Create())
                {
                    System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
                    // Key and IV come from successive GetBytes calls on one derivation object, 32
                    // bytes and then 16 bytes, which gives AES-256. Decrypt requests them in the
                    // same order and sizes to get identical values.
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            cs.Write(clearBytes, 0, clearBytes.Length);
                            // Closing the CryptoStream writes the final padded block into ms.
                            // Calling ToArray before that would miss the last block.
                            cs.Close();
                        }
                        clearText = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch (Exception e) { log.Error("encrypt", e); }
            return clearText;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/36305055/encrypt-decrypt-in-c-sharp
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public static string Decrypt(string cipherText)
        {
            // Reverses Encrypt: Base64-decodes the input, decrypts it with the same derived key
            // and IV, and reads the bytes as UTF-16. Invalid Base64 or a padding error during
            // decryption throws inside the try, which logs and returns the input unchanged.
            try
            {
                string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
                byte[] cipherBytes = Convert.FromBase64String(cipherText);

                using (System.Security.Cryptography.Aes encryptor = System.Security.Cryptography.Aes.Create())
                {
                    System.Security.Cryptography.Rfc2898DeriveBytes pdb = new System.Security.Cryptography.Rfc2898DeriveBytes(EncryptionKey, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Decryption also writes through a CryptoStream in Write mode, so
                        // plaintext bytes collect in ms and the padding is checked when the stream
                        // closes.
                        using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            cs.Close();
                        }
                        // Encoding.Unicode matches the encoding Encrypt used, so the original
                        // string comes back.
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
            catch (Exception e) { log.Error("decrypt", e); }
            return cipherText;
        }
	}
}
