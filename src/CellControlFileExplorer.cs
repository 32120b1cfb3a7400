using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// One slot of the paged listing of the Media explorer directory. Slot 0 holds the previous
    /// page arrow, or on the first page the parent folder (FileUp); the last slot holds the next
    /// page arrow when more entries follow. A folder opens it (SetDirectory); a file is handed to
    /// Media (ExplorerFile) and the viewer grid for its type is called. Callers build the cells in
    /// order and pass the same rank variable, which this advances.
    /// </summary>
    public class CellControlFileExplorer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// rank, noGaze, callGrid, action and actionValue are outputs the caller reads after
        /// construction. In edit mode they are left untouched.
        /// </summary>
        public CellControlFileExplorer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode, ref int rank, ref bool noGaze, ref string callGrid, ref string action, ref string actionValue, int count) : base(g, area)
        {
            try
            {
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeFileExplorer);
                    Container.Children.Add(boxEmpty);
                    return;
                }

                noGaze = false;
                callGrid = "";
                action = "";
                actionValue = "";
                // Slot 0 and the last slot are reserved, so a page lists count - 2 entries, and
                // entry indexes are always shifted down by one.
                Media.SetSizeExplorer(count - 2);

                if (rank == 0)
                {
                    bool previous = Media.IsFilePreviousPage();
                    action = previous ? "FilePrevious" : "FileUp";
                    Container.Children.Add(CellDisplayParts.Frame(area, previous ? GazeThemes.Theme.ImagePrevious : GazeThemes.Theme.ImageFileUp));
                }
                else if (rank == count - 1 && Media.IsFileNextPage())
                {
                    action = "FileNext";
                    Container.Children.Add(CellDisplayParts.Frame(area, GazeThemes.Theme.ImageNext));
                }
                else if (!Media.EndListExplorer(rank - 1))
                {
                    string entry = Media.GetFileExplorer(rank - 1);
                    string name;
                    if (entry.EndsWith(".dir"))
                    {
                        // Folders carry a ".dir" suffix in the listing.
                        actionValue = entry.Substring(0, entry.Length - 4);
                        action = "SetDirectory";
                        name = Path.GetFileName(actionValue);
                        Container.Children.Add(CellDisplayParts.Frame(area, GazeThemes.Theme.ImageDirectory));
                    }
                    else
                    {
                        actionValue = entry;
                        action = "ExplorerFile";
                        name = Path.GetFileNameWithoutExtension(entry);
                        BitmapImage image = GazeThemes.Theme.ImageFile;
                        switch (Path.GetExtension(entry).ToLower())
                        {
                            case ".png":
                            case ".jpg":
                            case ".jpeg":
                            case ".gif":
                                callGrid = "pictureViewer";
                                image = null;
                                break;
                            case ".avi":
                            case ".mpg":
                            case ".mp4":
                            case ".wmv":
                            case ".mov":
                                callGrid = "videoViewer";
                                image = GazeThemes.Theme.ImageVideo;
                                break;
                            case ".mp3":
                                callGrid = "musicPlayer";
                                image = GazeThemes.Theme.ImageMusic;
                                break;
                            case ".html":
                            case ".htm":
                                callGrid = "htmlViewer";
                                image = GazeThemes.Theme.ImageBook;
                                break;
                            case ".epub":
                                // Media.GetURL gives pdf and epub files as plain paths, as the PDF
                                // viewer expects.
                                callGrid = "pdfViewer";
                                image = GazeThemes.Theme.ImageBook;
                                break;
                            case ".pdf":
                                callGrid = "pdfViewer";
                                image = GazeThemes.Theme.ImageDocument;
                                break;
                            case ".txt":
                                callGrid = "htmlViewer";
                                image = GazeThemes.Theme.ImageDocument;
                                break;
                        }
                        // A picture is its own thumbnail.
                        if (image == null)
                            Container.Children.Add(CellDisplayParts.Icon(area, entry));
                        else
                            Container.Children.Add(CellDisplayParts.Frame(area, image));
                    }

                    TextBlock text = CellDisplayParts.Text(area, name, 0.5);
                    text.VerticalAlignment = VerticalAlignment.Bottom;
                    text.Foreground = GazeThemes.Theme.CellTypeTextMask;
                    TextBlock mask = CellDisplayParts.TextMask(area, text);
                    mask.VerticalAlignment = VerticalAlignment.Bottom;
                    // The mask is added first so the name draws over it.
                    Container.Children.Add(mask);
                    Container.Children.Add(text);
                }
                else
                    noGaze = true;
                rank = rank + 1;
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }
    }
}
