/*
 * Checks shipped data against the built program: each English row of the resource string table
 * must match one string property of StringsData, and the other way round. Each grid file under
 * grids/en must also load as one grid, the named system grids must be present, and every called
 * grid must exist. Both tests read the build output, so they need the assembly's WPF resources and
 * the copied grids folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using Xunit;

namespace GazeSpeaker.Tests
{
    /// <summary>
    /// Sharing a collection makes xUnit run these tests one after another with the other classes in
    /// it, because GridModel.Grids is static.
    /// </summary>
    [Collection("GazeSpeaker")]
    public class DataTests
    {
        /// <summary>
        /// Reads resources.txt as the program finds it: the WPF resource in the built assembly.
        /// </summary>
        private static string[] ResourceRows()
        {
            // The WPF resource lists each resource item under its path as key; rows are split on
            // '\n' alone, so a '\r' can stay at the end of a row.
            using (Stream s = typeof(StringsData).Assembly.GetManifestResourceStream("GazeSpeaker.g.resources"))
            using (ResourceReader r = new ResourceReader(s))
                foreach (System.Collections.DictionaryEntry e in r)
                    if ((string)e.Key == "resources/resources.txt")
                        using (StreamReader sr = new StreamReader((Stream)e.Value))
                            return sr.ReadToEnd().Split('\n');
            // Reached when the resource has no such entry; the first test then fails on the
            // missing keys.
            return new string[0];
        }

        [Fact]
        public void EveryStringHasExactlyOneEnglishRow()
        {
            // A row gives a key when it has at least three tab fields, its language field is
            // exactly "en" and its text is not blank.
            var keys = ResourceRows().Select(l => l.Split('\t')).Where(p => p.Length > 2 && p[1] == "en" && p[2].Trim().Length > 0)
                .Select(p => p[0]).ToList();
            var names = typeof(StringsData).GetProperties().Where(p => p.PropertyType == typeof(string)).Select(p => p.Name).ToList();
            // The two Except checks together require equal sets; the last assert adds that no key
            // appears twice, which the set comparison alone would miss.
            Assert.Empty(names.Except(keys));
            Assert.Empty(keys.Except(names));
            Assert.Equal(keys.Count, keys.Distinct().Count());
        }

        [Fact]
        public void ShippedGridsLoadAndTheirCalledGridsExist()
        {
            // Clearing first means the count comparison holds only if each file adds exactly one
            // grid.
            GridModel.Grids.Clear();
            string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "grids", "en"), "*.xml");
            foreach (string f in files) GridModel.LoadXML(f, GridType.System);
            Assert.Equal(files.Length, GridModel.Grids.Count);
            Assert.DoesNotContain(files, TestHome.IsOpen);
            foreach (string id in new[] { "0-Main", "QWERTY", "MailBox", "contacts", "noteViewer", "Quiz",
                "pictureViewer", "videoViewer", "musicPlayer", "htmlViewer", "pdfViewer" })
                Assert.NotNull(GridModel.Find(id));
            Assert.Contains(GridModel.Grids, g => g.IsKeyboard);
            foreach (Grid g in GridModel.Grids)
            {
                Assert.NotEmpty(g.Cells);
                // Cells with an empty CallGrid are skipped; any other value must name a loaded
                // grid.
                foreach (GridCell c in g.Cells.Where(c => c.CallGrid.Length > 0))
                    Assert.NotNull(GridModel.Find(c.CallGrid));
            }
        }
    }
}
