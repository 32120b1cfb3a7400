/*
 * Drives the static Media, GridMap, GridModel, GazeSettings and WordList APIs against small
 * folders built under a temp directory, and checks the strings and states they return. Each test
 * writes its files first, then calls Media.SetDirectory or a loader, because the getters read the
 * static state those calls fill. The shared collection keeps the tests from overlapping on that
 * state, and Dispose removes the temp tree after each test.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GazeSpeaker.Tests
{
    /// <summary>
    /// Media's folder listing, explorer paging and stepping; the board's commands to its cells; the
    /// grid editor's model operations; the user's dictionary.
    /// </summary>
    [Collection("GazeSpeaker")]
    public class MediaEditorTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder with a
        /// random suffix after the gs-media prefix.
        /// </summary>
        private readonly string _tmp = Directory.CreateTempSubdirectory("gs-media").FullName;

        public void Dispose()
        {
            // Errors are swallowed so that a file still held open cannot fail a test that has
            // already passed.
            try { Directory.Delete(_tmp, true); } catch { }
        }

        /// <summary>
        /// Writes one empty file per name, since the listings depend only on names and extensions;
        /// returns the folder path without a trailing separator.
        /// </summary>
        private string Folder(string name, params string[] files)
        {
            string dir = Path.Combine(_tmp, name);
            Directory.CreateDirectory(dir);
            foreach (string f in files) File.WriteAllText(Path.Combine(dir, f), "");
            return dir;
        }

        [Fact]
        public void ExplorerListsFoldersFirstAndPagesThroughTheFolder()
        {
            string dir = Folder("root", "a.jpg", "b.mp3", "c.avi", "d.pdf", "e.txt");
            Directory.CreateDirectory(Path.Combine(dir, "sub1"));
            Directory.CreateDirectory(Path.Combine(dir, "sub2"));
            Media.SetDirectory(dir);
            // Five explorer cells: slot 0 and the last slot hold arrows, so a page lists three.
            Media.SetSizeExplorer(5 - 2);
            // Slots are read by rank 0 to 2 of the current page.
            string[] page1 = Enumerable.Range(0, 3).Select(Media.GetFileExplorer).ToArray();
            Assert.False(Media.IsFilePreviousPage());
            Assert.True(Media.IsFileNextPage());
            // Two folders and five files make seven entries: page one holds both folders and one
            // file, page two the next three files, and page three the last file alone, so rank 1
            // there is past the end.
            Media.FileNextPage();
            string[] page2 = Enumerable.Range(0, 3).Select(Media.GetFileExplorer).ToArray();
            Assert.True(Media.IsFileNextPage());
            Media.FileNextPage();
            string last = Media.GetFileExplorer(0);
            Assert.True(Media.EndListExplorer(1));
            Assert.False(Media.IsFileNextPage());

            // The expected listing puts folder entries first, each the full path plus ".dir", then
            // the files, both in the order Directory returns them.
            string[] expected = Directory.GetDirectories(dir).Select(d => d + ".dir").Concat(Directory.GetFiles(dir)).ToArray();
            Assert.Equal(expected, page1.Concat(page2).Append(last));
            Assert.All(page1.Take(2), e => Assert.EndsWith(".dir", e));

            // Paging back moves one page at a time: from the third page to the second, then to the
            // first, where no previous arrow is left.
            Media.FilePreviousPage();
            Assert.Equal(page2[0], Media.GetFileExplorer(0));
            Media.FilePreviousPage();
            Assert.Equal(page1[0], Media.GetFileExplorer(0));
            Assert.False(Media.IsFilePreviousPage());

            // A folder entry opens that folder (SetDirectory); FileUp goes back to its parent.
            Media.SetDirectory(page1[0].Substring(0, page1[0].Length - 4) + "/");
            Media.FileUp();
            Assert.Equal(dir, Media.GetDirectory());
        }

        [Fact]
        public void ImagesStepAndWrapAroundTheAlbum()
        {
            // jpg, png and gif all count as images, and Media must list them in the order
            // Directory.GetFiles returns them.
            string dir = Folder("album", "1.jpg", "2.png", "3.gif");
            string[] files = Directory.GetFiles(dir);
            Media.SetDirectory(dir);
            Assert.Equal(files, Media.GetListImages());
            Assert.Equal(files[0], Media.GetImage());
            Media.NextImage();
            Assert.Equal(files[1], Media.GetImage());
            Media.LastImage();
            Assert.Equal(files[2], Media.GetImage());
            // With three images, NextImage from the last wraps to the first and PreviousImage from
            // the first wraps to the last, unlike videos and music.
            Media.NextImage();
            Assert.Equal(files[0], Media.GetImage());
            Media.PreviousImage();
            Assert.Equal(files[2], Media.GetImage());
            Media.FirstImage();
            Assert.Equal(files[0], Media.GetImage());
        }

        [Theory]
        [InlineData("avi")]
        [InlineData("mp3")]
        public void VideosAndMusicStepWithinTheFolderWithoutWrapping(string ext)
        {
            bool video = ext == "avi";
            // One body tests both kinds by binding the matching getter and steppers as delegates.
            Func<string> get = video ? Media.GetVideo : Media.GetMusic;
            Action next = video ? Media.NextVideo : Media.NextMusic;
            Action previous = video ? Media.PreviousVideo : Media.PreviousMusic;
            string dir = Folder(ext, "1." + ext, "2." + ext);
            string[] files = Directory.GetFiles(dir);
            Media.SetDirectory(dir);
            Assert.Equal(files[0], get());
            next();
            Assert.Equal(files[1], get());
            // At the last file a further next leaves the selection where it is; two previous calls
            // from the second file stop at the first.
            next();
            Assert.Equal(files[1], get());
            previous();
            previous();
            Assert.Equal(files[0], get());
        }

        [Fact]
        public void PreviousReachesThePreviousFileOfItsKind()
        {
            // Three kinds are mixed with txt files among them, so stepping in either direction
            // must skip files of the other kinds that lie between two of the same kind.
            string dir = Folder("mixed", "a.png", "b.mp3", "c.avi", "d.txt", "e.png", "f.mp3", "g.avi", "h.txt", "i.png", "j.mp3", "k.avi");
            string[] files = Directory.GetFiles(dir);
            Media.SetDirectory(dir);
            foreach ((string ext, Func<string> get, Action next, Action previous) in new (string, Func<string>, Action, Action)[] {
                ("png", Media.GetImage, Media.NextImage, Media.PreviousImage),
                ("mp3", Media.GetMusic, Media.NextMusic, Media.PreviousMusic),
                ("avi", Media.GetVideo, Media.NextVideo, Media.PreviousVideo) })
            {
                // Expected files of each kind are taken in listing order; EndsWith on the bare
                // extension works because no other name here ends with those letters.
                string[] kind = files.Where(f => f.EndsWith(ext)).ToArray();
                Assert.Equal(kind[0], get());
                next(); Assert.Equal(kind[1], get());
                next(); Assert.Equal(kind[2], get());
                previous(); Assert.Equal(kind[1], get());
                previous(); Assert.Equal(kind[0], get());
            }
        }

        [Fact]
        public void AFileChosenInTheExplorerIsWhatEveryViewerShows()
        {
            string dir = Folder("pick", "1.jpg", "2.jpg");
            Media.SetDirectory(dir);
            string file = Path.Combine(dir, "2.jpg");
            // A file chosen in the explorer is returned by the image, video and music getters
            // alike, and NextImage does not move away from it.
            Media.ExplorerFile(file);
            Media.NextImage();
            Assert.Equal(new[] { file, file, file }, new[] { Media.GetImage(), Media.GetVideo(), Media.GetMusic() });
            Assert.Equal("file:///" + file, Media.GetURL());
            Media.ExplorerFile(dir + "/book.pdf");
            Assert.Equal(dir + "/book.pdf", Media.GetURL());
            // SetDirectory ends explorer mode and points the image getter back at the folder's
            // first file.
            Media.SetDirectory(dir);
            Assert.False(Media.ExplorerMode());
            Assert.Equal(Directory.GetFiles(dir)[0], Media.GetImage());
        }

        [Fact]
        public void BoardCommandsPassCellsThatHaveNoControl()
        {
            // A video-platform cell is placed on the board but gets no control.
            Grid g = new Grid { Id = "no-control", Language = "*", Mode = GridMode.FixedAuto, Lines = 1, Columns = 2 };
            g.Cells.Add(new GridCell { Type = CellType.Youtube });
            g.Cells.Add(new GridCell { Type = CellType.Youtube });
            GridMap map = new GridMap();
            // The 1 by 2 grid is laid over a 1000 by 500 area, and the cell map found for 1 gets
            // no control.
            map.GenerateMap(new ScreenArea(0, 0, 1000, 500), g);
            Assert.Null(map.FindGridMap(1).Control);
            // Each board command must skip cells with no control rather than throw, so the test
            // passes just by finishing.
            map.BrowserBack();
            map.StopMedia();
            map.MapChangeType();
            map.MailRefresh();
            // The grid editor drags such a cell like any other.
            map.InitiateDrag(map.FindGridMap(1));
            // Abandoning right after starting the drag must also cope with the missing control.
            map.AbandonDrag();
        }

        [Fact]
        public void GenerateGridIdCountsOnAndKeepsTheCounter()
        {
            // The settings file is written under the user data folder, so that folder must exist
            // first.
            Directory.CreateDirectory(Utilities.DirectoryUserData);
            GazeSettings.Global.GridIdCounter = 41;
            // The counter is raised before use and written as four digits after the master key and
            // a dash: 41 gives "-0042".
            Assert.Equal(GazeSettings.Global.GridIdMasterKey + "-0042", GridModel.GenerateGridId());
            // The raised counter is saved to the settings file at once, as an XML attribute.
            Assert.Contains("GridIdCounter=\"42\"", File.ReadAllText(GazeSettings.Global.FileName()));
        }

        [Fact]
        public void ACopiedGridIsSavedReloadedAndDeleted()
        {
            // SaveXML writes to the user grid folder, which must exist.
            Directory.CreateDirectory(Utilities.DirectoryGridsUser);
            Grid source = new Grid { Id = "source", Name = "Source", Mode = GridMode.FixedManual, Lines = 2, Columns = 3, Path = "animals\\", Comment = "zoo" };
            source.Cells.Add(new GridCell { Type = CellType.Icon, Text = "Cat", Speak = "Miaow", Icon = "cat.png", Line = 2, Column = 3, CallGrid = "farm", Action = "SetFile", ActionValue = "cat.jpg", Instant = true });
            Grid copy = new Grid { Id = "copy", Name = "Copy" };
            // GridCopy fills the copy with the source's settings and cells while the copy keeps
            // its own Id and Name; editing the copied cell must not change the source, so the
            // cells are copies and not shared.
            GridModel.GridCopy(source, copy);
            copy.Cells[0].Text = "Dog";
            Assert.Equal("Cat", source.Cells[0].Text);

            GridModel.SaveXML(copy);
            // Reloading from disk shows that every checked field, including the backslash in Path
            // and the bool Instant, survives the XML round trip.
            GridModel.LoadUserGrids();
            Grid back = GridModel.Find("copy");
            Assert.Equal(("Copy", GridMode.FixedManual, 2, 3, "animals\\", "zoo"), (back.Name, back.Mode, back.Lines, back.Columns, back.Path, back.Comment));
            GridCell c = Assert.Single(back.Cells);
            Assert.Equal(("Dog", "Miaow", "cat.png", 2, 3, "farm", "SetFile", "cat.jpg", true), (c.Text, c.Speak, c.Icon, c.Line, c.Column, c.CallGrid, c.Action, c.ActionValue, c.Instant));

            // Delete removes both the file named after the Id and the grid in the loaded list.
            GridModel.Delete(back);
            Assert.False(File.Exists(Utilities.DirectoryGridsUser + "copy.xml"));
            Assert.Null(GridModel.Find("copy"));
        }

        [Fact]
        public void DictionaryWordsReachTheSuggestionsOnceSaved()
        {
            // The test changes the process's current directory, against which relative paths such
            // as languages/words resolve, and puts it back in finally.
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                Directory.CreateDirectory(Path.Combine(_tmp, "languages", "words"));
                // Each line of a word file holds a search term and its text, separated by a tab.
                File.WriteAllText(Path.Combine(_tmp, "languages", "words", "en.txt"), "hello\tHello\n");
                Directory.SetCurrentDirectory(_tmp);
                Directory.CreateDirectory(Utilities.DirectoryUserData);
                // Removing a local dictionary left by an earlier run makes the saved file hold
                // only the word added here.
                File.Delete(Utilities.DirectoryUserData + "LocalDirectory.txt");
                // The setter stores the language before it reaches speech, which cannot load here.
                try { GazeSettings.Global.DefaultLanguage = "en"; } catch (FileNotFoundException) { }

                WordList.Load();
                WordList.LoadLocal();
                WordList.LocalDictionary.Add(new DictionaryEntry { SearchTerm = "zebu", Text = "Zebu" });
                WordList.SaveLocal();

                // SaveLocal writes one tab-separated line per entry; FindWords with an empty
                // prefix and a limit of 5 returns both words, the local one first.
                Assert.Equal(new[] { "zebu\tZebu" }, File.ReadAllLines(Utilities.DirectoryUserData + "LocalDirectory.txt"));
                Assert.Equal(new[] { "Zebu", "Hello" }, WordList.FindWords("", 5));
            }
            finally { Directory.SetCurrentDirectory(cwd); }
        }
    }
}
