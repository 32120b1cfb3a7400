/*
 * Holds the media panel's state: the URL or file to show, a map view, and a directory browsed two
 * ways. SetDirectory reads a folder into _files for the picture, music and video players and into
 * _filesExplorer for the paged file explorer, resetting the per-kind indices and the explorer
 * cursor. GetVideo, GetImage and GetMusic scan _files forward from their own index for the next
 * file whose last three characters match an extension list, and the Next and Previous methods move
 * those indices. ExplorerFile turns on explorer mode, where the getters return the chosen file,
 * until SetFile, SetURL or a successful SetDirectory turns it off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using log4net;


namespace GazeSpeaker
{
	/// <summary>
	/// Zone that display media 
	/// </summary>
	public static class Media
	{
		public enum MediaType
		{
			Picture = 0,
			Music = 1,
			Video = 2,
			Html = 3,
			Directory=4
		}
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Extensions are matched against the last three characters of a file name, lower-cased, so
		/// each entry must be three letters long.
		/// </summary>
		private static string[] VideoExtension = new string[]{"avi", "mpg", "mp4", "wmv","mov"};
		private static string[] ImageExtension = new string[] {"png", "jpg", "gif" };	  
		private static string[] MusicExtension = new string[] {"mp3" }; 
		private static string _url = ""; // url of the image to display
		private static string _file = ""; // file to display
		private static string _dir = ""; // directory to manage
		/// <summary>
		/// Null until SetDirectory reads a folder; the player methods check for that before using
		/// it.
		/// </summary>
		private static string[] _files; // file of the directory to manage
		/// <summary>
		/// Sub-folders, tagged with ".dir", followed by the files of the current folder, as paged
		/// by the explorer methods.
		/// </summary>
		private static List<string> _filesExplorer = new List<string>(); // to save file list in explorer mode

		/// <summary>
		/// index of file to play in theses different mode
		/// </summary>
		private static int _indexVideo = 0;
		private static int _indexImage=0;
		private static int _indexMusic=0;
		/// <summary>
		/// Null until SetMapLocation runs.
		/// </summary>
		private static string _mapLocation;
		/// <summary>
		/// Zoom and map type are clamped to 1..21 and 0..3 when parsed by SetMapLocation, but not
		/// by their plain setters.
		/// </summary>
		private static int _mapZoom=8;
		private static int _mapType = 0;

		/// <summary>
		/// -1 means not set; GetSpeedFlipAlbum then falls back to the user's setting.
		/// </summary>
		private static int _speedFlipAlbum = -1; // Point filter per second to flip an album

		/// <summary>
		/// Explorer paging cursor: the first index on the page, the index last handed out by
		/// GetFileExplorer, and the page length.
		/// </summary>
		private static int _startExplorer = 0;
		private static int _endExplorer = 0;
		private static int _sizeExplorer = 0;

		private static bool _explorerMode = false;
		private static string _explorerFile = "";

		public static void SetFile(string file)
		{
            _explorerMode = false;
			_file = file;
			// The file is taken relative to the media folder and turned into a file URL.
			_url = "file:///" + Utilities.DirectoryMedia + file;	 
		}
		/// <summary>
		/// Set Location for Map
		/// </summary>
		/// <param name="location">57.2344+5.7899;z=8;t=1</param>
		public static void SetMapLocation(string location)
		{
			try
			{ 
				// Example: "57.2344+5.7899;z=8;t=1" gives location "57.2344+5.7899", zoom 8 and
				// type 1; only the first letter of a key counts, any case, and other keys are
				// ignored.
				string[] s = location.Split(';');
				_mapLocation = s[0];
				if (s.Count() > 1)
				{
					foreach (string v in s)
					{
						if (v != s[0])
						{ 
							string[] p = v.Split('=');
							switch (p[0].Substring(0, 1).ToLower())
							{
								case "z":
									// Out-of-range values are clamped, so z=30 gives zoom 21 and
									// z=0 gives 1.
									_mapZoom = Math.Max(1,Math.Min(21, Utilities.IntParse(p[1])));
									break;
								case "t":
									_mapType=Math.Max(0, Math.Min(3, Utilities.IntParse(p[1])));
									break;
							}
						}
					}

				}
			}
			catch (Exception e)
			{
				log.Error("set map location", e);
			}
		}
		public static void SetMapZoom(int z)
		{
			_mapZoom = z;
		}
		public static void SetMapType(int t)
		{
			_mapType = t;
		}
		public static string GetMapLocation()
		{
			return _mapLocation;
		}
		public static int GetMapZoom()
		{
			return _mapZoom;
		}
		public static int GetMapType()
		{
			return _mapType;
		}
		public static void SetURL(string url)
		{
			_url = url;
			_explorerMode = false;
		}
		public static void SetGoogleSearch(string url)
		{
			try
			{
				// Given text is used as it is; text taken from the writer has its spaces replaced
				// with %20.
				if (url.Length > 0) // specify a search
					_url = "https://www.google.com/?gfe_rd=cr#q=" + url;
				else
					_url = "https://www.google.com/?gfe_rd=cr#q=" + GridWriter.TextWriter().Replace(" ", "%20");	 
			}
			catch (Exception e)
			{
				log.Error("set google search", e);
			}
		}
		public static void SetWikipedia(string url)
		{
			try
			{
				// The lower-cased language code picks the site's sub-domain; writer text has
				// spaces turned into underscores.
				string site="http://"+GazeLanguages.CurrentLanguage().ToLower()+".wikipedia.org/wiki/";
				if (url.Length > 0) // specify a search
					_url = site + url;
				else
					_url = site + GridWriter.TextWriter().Replace(" ", "_"); 
			}
			catch (Exception e)
			{
				log.Error("set wikipedia", e);
			}
		}
		public static void SetAmazon(string url)
		{
			try
			{
				string site="";
				// A French language setting selects the French site; every other language uses the
				// .com site, with spaces in the writer text turned into +.
				if (GazeLanguages.CurrentLanguage().ToLower()=="fr")
					site="http://www.amazon.fr/s/field-keywords=";
				else
					site="http://www.amazon.com/s/field-keywords=";

				_url = site + GridWriter.TextWriter().Replace(" ", "+");
			}
			catch (Exception e)
			{
				log.Error("set amazon", e);
			}
		}
		public static string GetURL()
		{
            if (_explorerMode)
            {
				// epub and pdf files are returned as plain paths, other files as file URLs; the
				// extension check is case-sensitive.
				if (Path.GetExtension(_explorerFile) == ".epub" || Path.GetExtension(_explorerFile) == ".pdf") return _explorerFile;
                return "file:///" + _explorerFile;
            }
			return _url;
		}
		public static void SetMediaDir(string dir)
		{
			try
			{
				// dir is relative to the media folder.
				SetDirectory(Utilities.DirectoryMedia + dir);
			}
			catch (Exception e)
			{
				log.Error("set media dir", e);
			}
		}
		/// <summary>
		/// File explorer
		/// </summary>
		/// <param name="file"></param>
		public static void ExplorerFile(string file)
		{
            _explorerMode = true;
			// Doubled slashes are collapsed into one.
			_explorerFile = file.Replace("//","/");
		}
        public static bool ExplorerMode()
        {
            return _explorerMode;
        }
		public static void SetDirectory(string dir)
		{
			try
			{
				_dir=dir;
				_indexVideo = 0;
				_indexImage = 0;
				_indexMusic = 0;
                // A missing folder is only logged; _files and the explorer list keep their
                // previous contents.
                if (!Directory.Exists(_dir))
                    log.Error(_dir + " is not a valid file or directory.");
                else
                {
                    _files = Directory.GetFiles(_dir);
					_filesExplorer.Clear(); // reset explorer file list
					_startExplorer = 0;
					_endExplorer = 0;
					_sizeExplorer = 0;
					_explorerMode = false;

					// Sub-folders come first and carry a ".dir" suffix so the explorer can tell
					// them from files.
					foreach (string s in Directory.GetDirectories(_dir)) _filesExplorer.Add(s+".dir");
					foreach (string s in _files) _filesExplorer.Add(s);
				}
			}
			catch (Exception e)
			{
				log.Error("setDirectory", e);
			}
		}
		public static string GetDirectory()
		{
			return _dir;
		}

		#region File Explorer
		public static bool IsFilePreviousPage()
		{
			return (_startExplorer > 0);
		}
		public static bool IsFileNextPage()
		{
			return (_endExplorer < _filesExplorer.Count - 1);
		}
		public static void SetSizeExplorer(int size)
		{
			_sizeExplorer = size;
		}
		public static void FilePreviousPage()
		{
			try
			{
				if (_startExplorer > 0)
				{
					// Same paging rule as the quiz list: one page length back, with a result of 1
					// forced to 0.
					_startExplorer = Math.Max(0, _startExplorer - _sizeExplorer);
					if (_startExplorer == 1) _startExplorer = 0;
					_endExplorer = _startExplorer;
				}
			}
			catch (Exception e)
			{
				log.Error("FilePreviousPage", e);
			}
		}
		public static void FileNextPage()
		{
			try
			{
				if (_endExplorer < _filesExplorer.Count - 1)
				{
					// The next page starts after the last entry fetched by GetFileExplorer.
					_startExplorer = _endExplorer+1;
					_endExplorer = _startExplorer;
				}

			}
			catch (Exception e)
			{
				log.Error("FileNextPage", e);
			}
		}
		public static bool EndListExplorer(int rank)
		{
			try
			{
				if (_filesExplorer != null)
				{
					// rank is an offset inside the current page.
					int i = _startExplorer + rank;
					if (i >= 0 && i < _filesExplorer.Count()) return false;
				}
			}
			catch (Exception e)
			{
				log.Error("EndListExplorer", e);
			}
			return true;
		}
		public static string GetFileExplorer(int rank)
		{
			try
			{
				if (_filesExplorer != null)
				{
					int i = _startExplorer + rank;
					if (i >= 0 && i < _filesExplorer.Count()) 
					{
						// Records the latest index handed out, which FileNextPage and
						// IsFileNextPage rely on.
						_endExplorer = i;
						return _filesExplorer[i];
					}
				}
			}
			catch (Exception e)
			{
				log.Error("File Name", e);
			}
			return "";
		}
		public static void FileUp()
		{
			try
			{
				string path=_dir;
				// Dropping a trailing '/' makes GetParent return the real parent; at a drive root
				// GetParent returns null, and the resulting exception is caught and logged.
				if (path[path.Length-1]=='/') path=path.Substring(0,path.Length-1); // Remove last char '/';
				SetDirectory(Directory.GetParent(path).FullName);
			}
			catch (Exception e)
			{
				log.Error("FileUp", e);
			}
		}
		#endregion
		#region Media
		public static string GetVideo()
		{
			try
			{
				// In explorer mode the chosen file is returned instead of scanning the folder.
				if (_explorerMode) return _explorerFile;
				return GetFile(VideoExtension, ref _indexVideo);

			}
			catch (Exception e)
			{
				log.Error("get video", e);
			}
			return "";
		}
		private static string GetFile(string[] pattern, ref int index)
		{
			try
			{
				if (_files != null)
				{
					// Scans forward from index and leaves index on the match, so repeated calls
					// return the same file until a Next call; with a.jpg, b.mp3, c.jpg and an
					// image index of 1 it returns c.jpg and sets the index to 2.
					for (int i = index; i < _files.Count(); i++)
					{
						string s = _files[i].Substring(_files[i].Length - 3, 3).ToLower();
						if (pattern.Contains(s))
						{
							index = i; //  index after the current video
							return _files[i];
						}
					}
				}
			}
			catch (Exception e)
			{
				log.Error("get file", e);
			}
			return "";
		}
		/// <summary>
		/// Scans back from the file before index and moves index onto the first match, so
		/// GetFile returns the previous file of that kind; with wrap the scan goes on from the last
		/// file, and index stays when no other file matches.
		/// </summary>
		private static void PreviousFile(string[] pattern, ref int index, bool wrap)
		{
			// Without wrap only the files before index are checked; with wrap every file is, going
			// backwards modulo the count, so with 4 files and index 0 it checks 3, 2, 1, 0.
			int count = wrap ? _files.Count() : index;
			for (int k = 1; k <= count; k++)
			{
				int i = (index - k + _files.Count()) % _files.Count();
				if (pattern.Contains(_files[i].Substring(_files[i].Length - 3, 3).ToLower()))
				{
					index = i;
					return;
				}
			}
		}
		public static void NextVideo()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			// Stops at the last file; GetFile then scans forward from there and returns an empty
			// string when no video lies at or after it.
			_indexVideo = Math.Min(_files.Count()-1, _indexVideo + 1);
		}
		public static void PreviousVideo()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			PreviousFile(VideoExtension, ref _indexVideo, false);
		}
		public static string GetImage()
		{
			if (_explorerMode) return _explorerFile;
			return GetFile(ImageExtension, ref _indexImage);
		}
		public static List<string> GetListImages()
		{
			List<string> images = new List<string>();
			try
			{
				if (_files == null) return images;
				for (int i = 0; i < _files.Count(); i++)
				{
					string s = _files[i].Substring(_files[i].Length - 3, 3).ToLower();
					if (ImageExtension.Contains(s))
						images.Add(_files[i]);
				}
			}
			catch (Exception e)
			{
				log.Error("get list images", e);
			}
			return images;
		}
		public static void FirstImage()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			_indexImage = 0;
		}
		public static void NextImage()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			_indexImage++;
			// Wraps past the last file back to the first.
			if (_indexImage > _files.Count() - 1) _indexImage = 0;
		}
		public static void PreviousImage()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			PreviousFile(ImageExtension, ref _indexImage, true);

		}
		public static void LastImage()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			// GetImage then returns an image only when the last file in the folder is one.
			_indexImage = _files.Count() - 1;

		}
		public static string GetMusic()
		{
			try
			{
				if (_explorerMode) return _explorerFile;
				return GetFile(MusicExtension, ref _indexMusic);

			}
			catch (Exception e)
			{
				log.Error("get music", e);
			}
			return "";
		}
		public static void NextMusic()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			// Stops at the last file, as NextVideo does.
			_indexMusic = Math.Min(_files.Count() - 1, _indexMusic + 1);
		}
		public static void PreviousMusic()
		{
			if (_explorerMode) return;
			if (_files == null) return;
			PreviousFile(MusicExtension, ref _indexMusic, false);
		}
		#endregion
		public static void SetSpeedFlipAlbum(int speed)
		{
			// Negative values are ignored, so once set the speed stays non-negative.
			if (speed >= 0) _speedFlipAlbum = speed;
		}
		public static int GetSpeedFlipAlbum()
		{
			if (_speedFlipAlbum >= 0) return _speedFlipAlbum;
			// The user's setting is converted to a whole number.
			return (int)GazeSettings.User.SpeedFlipAlbum; // default speed
		}
	}
}
