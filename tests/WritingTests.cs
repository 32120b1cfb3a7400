using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace GazeSpeaker.Tests
{
    /// <summary>
    /// Grid files, the writer, suggestions (Predictive, WordList, the remote predictor stand-in).
    /// Predictive.Save/Load cannot run here: their file names go through GazeLanguages, whose
    /// Language class holds a WPF FlowDirection.
    /// </summary>
    [Collection("GazeSpeaker")]
    public class WritingTests
    {
        /// <summary>Local suggestions, in display order.</summary>
        static void Local()
        {
            GazeSettings.Global.PredictiveURL = "";
            GazeSettings.Global.KeyboardTips = 0;
            GazeSettings.Global.ClosedDictionary = false;
        }

        /// <summary>What n tip cells show (CellControlTip asks FindTip for its slot).</summary>
        static string[] Tips(int n)
        {
            return Enumerable.Range(0, n).Select(i => GridWriter.FindTip(i, n)).ToArray();
        }

        [Theory]
        [InlineData(GridMode.Automatic, 1, 1, 1, 1)]    // GridMap sizes it and places the cells
        [InlineData(GridMode.FixedAuto, 3, 4, 1, 1)]    // size kept, cells placed in order
        [InlineData(GridMode.FixedManual, 3, 4, 2, 3)]  // size and cell places kept
        public void GridModel_SaveThenLoadKeepsTheGrid(GridMode mode, int lines, int columns, int line, int column)
        {
            string dir = Path.Combine(Path.GetTempPath(), "gs-grids-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            Grid g = new Grid { Id = "writing-" + mode, Name = "Round trip", Mode = mode, Lines = 3, Columns = 4, Language = "en", IsKeyboard = true };
            g.Cells.Add(new GridCell { Type = CellType.Text, Text = "yes", Speak = "yes please", Columns = 2, Line = 2, Column = 3, CallGrid = "next", Action = "NewLine" });
            g.Cells.Add(new GridCell { Type = CellType.Tip, Shortcut = "F5", Text = "old tip" });
            GridModel.Grids.RemoveAll(x => x.Id == g.Id);
            GridModel.SaveXML(g, dir);
            GridModel.LoadXML(dir + g.Id + ".xml", GridType.User);
            Grid r = GridModel.Find(g.Id);
            GridModel.Grids.Remove(r);

            Assert.Equal((mode, lines, columns, "Round trip", "en", true), (r.Mode, r.Lines, r.Columns, r.Name, r.Language, r.IsKeyboard));
            GridCell c = r.Cells[0];
            Assert.Equal(("yes", "yes please", 2, 1, line, column, "next", "NewLine"), (c.Text, c.Speak, c.Columns, c.Lines, c.Line, c.Column, c.CallGrid, c.Action));
            // A tip's text comes from the writer, never from the file.
            Assert.Equal((CellType.Tip, "F5", ""), (r.Cells[1].Type, r.Cells[1].Shortcut, r.Cells[1].Text));
        }

        /// <summary>
        /// Script: W word cell, T chosen tip, S standard key, L key letter, NL the NewLine action;
        /// "_" stands for a space and "|" for a new line.
        /// </summary>
        [Theory]
        [InlineData("T:hello T:world", "Hello world", "hello world")]
        [InlineData("W:see W:you L:. W:good W:night", "See you. Good night", "good night")]
        [InlineData("W:yes L:; W:no", "Yes; no", "no")]
        [InlineData("W:hi NL W:there", "Hi|There", "there")]
        [InlineData("S:a S:b S:_ S:c S:.", "Ab c.", "")]
        [InlineData("W:hello S:x", "Hello x", "hello x")]
        [InlineData("T:good L:_ T:day", "Good day", "good day")]  // the space key between two chosen words
        [InlineData("L:h L:e W:hello", "Hello", "hello")]        // key letters only grow the pattern
        public void GridWriter_WritesSlotsWithSpacesAndCapitals(string script, string text, string lastSentence)
        {
            Local();
            GridWriter.Reset();
            foreach (string step in script.Split(' '))
            {
                string v = step.Substring(step.IndexOf(':') + 1).Replace("_", " ");
                if (step == "NL") GridWriter.AddLetter(Environment.NewLine);
                else if (step[0] == 'W') GridWriter.AddWord(v);
                else if (step[0] == 'T') GridWriter.ClickTip(v);
                else if (step[0] == 'S') GridWriter.AddStandardKey(v);
                else GridWriter.AddLetter(v);
            }
            Assert.Equal(text.Replace("|", Environment.NewLine), GridWriter.TextWriter());
            Assert.Equal(lastSentence, GridWriter.LastSentence().Trim(), ignoreCase: true);   // spoken
        }

        [Fact]
        public void GridWriter_ResetLastLineAndClearLast()
        {
            GridWriter.Reset("hello world");        // how a note is opened
            Assert.Equal("Hello world", GridWriter.TextWriter());
            GridWriter.AddLetter(Environment.NewLine);
            foreach (string k in new[] { "2", "+", "3" }) GridWriter.AddStandardKey(k);
            Assert.Equal("2+3", GridWriter.LastLine());     // what Evaluate hands to NCalc
            GridWriter.ClearLast();
            Assert.Equal("2+", GridWriter.LastLine());
            GridWriter.ClearLast(); GridWriter.ClearLast(); GridWriter.ClearLast();
            Assert.Equal("Hello world", GridWriter.TextWriter());
        }

        [Fact]
        public void GridWriter_ChosenTipsAreSuggestedAfterTheirWord_ClearAllDropsThem()
        {
            Local();
            GridWriter.Reset();
            GridWriter.ClickTip("zebra"); GridWriter.ClickTip("stripes");
            GridWriter.ClearAll();
            GridWriter.ClickTip("zebra");
            Assert.Equal("Zebra", GridWriter.TextWriter());
            Assert.Equal("stripes", GridWriter.FindTip(0, 5));
            foreach (string l in new[] { "s", "t", "r" }) GridWriter.AddLetter(l);
            Assert.Equal("stripes", GridWriter.FindTip(0, 5));

            GridWriter.ClearAll();
            string[] cleared = Tips(5);
            // A fresh start, as after loading: empty writer, no previous words.
            Predictive.ResetWords(); GridWriter.Reset();
            Assert.Equal(Tips(5), cleared);
            Assert.Equal("", GridWriter.TextWriter());
        }

        [Fact]
        public void GridWriter_ClearLastDropsTheRemovedWordFromTheSuggestions()
        {
            Local();
            GridWriter.Reset();
            foreach (string w in new[] { "purple", "penguin", "dances" }) GridWriter.ClickTip(w);
            GridWriter.ClearAll();
            GridWriter.ClickTip("purple"); GridWriter.ClickTip("penguin");
            GridWriter.ClearLast();
            Assert.Equal("Purple", GridWriter.TextWriter());
            Assert.Equal("penguin", GridWriter.FindTip(0, 5));     // what follows purple, not penguin
        }

        [Fact]
        public void GridWriter_PatternAndTipSlots()
        {
            Local();
            GridWriter.Reset();
            GridWriter.ClickTip("quokka");
            GridWriter.ClearAll();
            foreach (string l in new[] { "Q", "u", "o" }) GridWriter.AddLetter(l);
            Assert.Equal("quo", GridWriter.GetPattern());   // CellControlPattern shows and writes it
            string[] tips = Tips(3);
            Assert.Equal("quokka", tips[0]);
            try
            {
                GazeSettings.Global.KeyboardTips = 1;       // inverse display: first tip in the last slot
                Assert.Equal(tips.Reverse(), Tips(3));
            }
            finally { GazeSettings.Global.KeyboardTips = 0; }

            GridWriter.ClearPattern();
            Assert.Equal("qu", GridWriter.GetPattern());
            GridWriter.AddLetter(" ");
            Assert.Equal("", GridWriter.GetPattern());

            // A closed dictionary with no match keeps only the last letter typed.
            GazeSettings.Global.ClosedDictionary = true;
            try
            {
                GridWriter.AddLetter("x"); GridWriter.AddLetter("q");
                Assert.StartsWith("q", GridWriter.FindTip(0, 3), StringComparison.OrdinalIgnoreCase);
                Assert.Equal("q", GridWriter.GetPattern());
            }
            finally { GazeSettings.Global.ClosedDictionary = false; }
        }

        [Theory]
        [InlineData("QH", 5, new[] { "happy birthday" })]   // search term, any case, duplicates once
        [InlineData("quo", 5, new[] { "Quokka island" })]   // or the text itself
        [InlineData("q", 1, new[] { "happy birthday" })]    // at most n, in file order
        [InlineData("zzq", 5, new string[0])]
        public void WordList_FindWords(string pattern, int n, string[] expected)
        {
            Directory.CreateDirectory(Utilities.DirectoryUserData);
            File.WriteAllLines(Utilities.DirectoryUserData + "LocalDirectory.txt",
                new[] { "qhb\thappy birthday", "qty\tthank you", "animal\tQuokka island", "qhb\thappy birthday", "no tab here" });
            WordList.LoadLocal();
            Assert.Equal(expected, WordList.FindWords(pattern, n));
        }

        [Fact]
        public void Predictive_TwoWordContextFirst_SeparatorsEndTheContext()
        {
            Predictive.ResetWords();
            foreach (string w in "the kitten sat . a kitten ran .".Split(' ')) Predictive.AddWord(w);

            Predictive.AddWord("the"); Predictive.AddWord("kitten");
            Assert.Equal(new[] { "sat", "ran" }, Predictive.FindWords(5).Take(2));
            Predictive.ResetWords();
            Predictive.AddWord("a"); Predictive.AddWord("kitten");
            Assert.Equal(new[] { "ran", "sat" }, Predictive.FindWords(5).Take(2));

            Assert.Equal(new[] { "kitten" }, Predictive.FindWords("KIT", 5));
            Assert.Empty(Predictive.FindWords(".", 5));     // separators are never counted
        }

        [Fact]
        public void GridWriter_SuggestionsFromThePredictorStandIn()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            PredictorServer.Predictor server = new PredictorServer.Predictor(url);
            server.Start();
            Local();
            GazeSettings.Global.PredictiveURL = url;
            try
            {
                GridWriter.Reset();
                GridWriter.ClickTip("sunny"); GridWriter.ClickTip("afternoon");   // each choice is POSTed to select
                GridWriter.ClearAll();
                GridWriter.ClickTip("sunny");
                Assert.Equal("Sunny", GridWriter.TextWriter());
                // Ten answers, padded with "": the local tables would fill every slot.
                Assert.Equal(new[] { "afternoon", "", "", "", "" }, Tips(5));

                // A service that answers fewer than ten words: the slots show those it has.
                GridWriter.ClickTip("afternoon");
                TcpListener port = new TcpListener(IPAddress.Loopback, 0);
                port.Start();
                GazeSettings.Global.PredictiveURL = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
                port.Stop();
                HttpListener few = new HttpListener();
                few.Prefixes.Add(GazeSettings.Global.PredictiveURL);
                few.Start();
                new System.Threading.Thread(() =>
                {
                    HttpListenerContext c = few.GetContext();
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("{\"predict\":[\"tea\",\"walk\"]}");
                    c.Response.ContentType = "application/json";
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                    few.Close();
                }) { IsBackground = true }.Start();
                Assert.Equal(new[] { "tea", "walk", "", "", "" }, Tips(5));
            }
            finally
            {
                GazeSettings.Global.PredictiveURL = "";
                server.Stop();
            }
        }
    }
}
