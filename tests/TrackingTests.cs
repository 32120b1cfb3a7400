/*
 * Tests gaze-tracking helpers that need no eye tracker: replay session files, the session log,
 * point and sample arithmetic, per-eye calibration files, the dwell collector and time-window
 * smoothing. The static constructor creates the session and calibration folders once for the
 * class. Each instance sets mouse input, a new user and a random session id, so each test writes
 * its own session files. Calibration and collector state is static, so the tests reset it before
 * use.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GazeSpeaker.Tests
{
    [Collection("GazeSpeaker")]
    public class TrackingTests
    {
        static TrackingTests()
        {
            Directory.CreateDirectory(Utilities.DirectorySessions);
            Directory.CreateDirectory(Utilities.DirectoryCalibration);
        }

        public TrackingTests()
        {
            // GazeTracker's static constructor reads the WPF screen size in eye-tracker mode only.
            GazeSettings.Global.InputMode = GazeSettings.InputModes.Mouse;
            GazeSettings.User = new UserSettings();
            // A random six-digit id keeps the session and log files of different tests and runs
            // apart.
            GazeSettings.Global.SessionId = new Random().Next(100000, 999999);
        }

        [Fact]
        public void ReplaySessionIsListedAndItsPointsAndSettingsReadBack()
        {
            int id = GazeSettings.Global.SessionId;
            GazeSettings.User.TimingClick = 777;
            // TimingClick is 777 when NewSession starts, then changes to 600 below, so reading 777
            // back shows the settings were stored with the session.
            GazeReplay.NewSession();
            // SavePoint reads GazeTracker, whose static constructor cannot load here: its lines are
            // written as it writes them (elapsed;mode;x;y;eyes x1000;eye;gaze), one too short.
            File.WriteAllLines(Utilities.DirectorySessions + id + ".rpl", new[] {
                "0;S;10;20;0;0;0;0;0;0;0;0;0", "100;M;30;40;0;0;0;0;0;0;0;0;0", "180;X;1;1", "250;C;50;60;456;500;0;0;1;0;0;0;0" });
            GazeSettings.User.TimingClick = 600;

            ReplaySession s = GazeReplay.GetReplayList()[0];
            // The test expects this session at the head of the list, carrying the current user's
            // id.
            Assert.Equal((id, GazeSettings.User.Id), (s.SessionId, s.UserId));
            Assert.Equal(777, GazeReplay.GetUserSettings(id).TimingClick);

            // Replay switches to replay mode and applies the session's stored user settings, so
            // TimingClick reads 777 again until Restore.
            GazeReplay.Replay(id);
            Assert.True(GazeReplay.IsReplayMode());
            Assert.Equal(777, GazeSettings.User.TimingClick);
            string mode = "";
            Point2D m = new Point2D(), el = new Point2D(), er = new Point2D();
            GazeReplay.GetPoint(0, ref mode, ref m, ref el, ref er);     // the clock on the first sample
            Assert.Equal(("S", new Point2D(10, 20)), (mode, m));
            // At 120 the test expects the C sample, with the left eye at 456, 500, the values
            // written in the file.
            GazeReplay.GetPoint(120, ref mode, ref m, ref el, ref er);
            Assert.Equal(("C", new Point2D(50, 60), new Point2D(456, 500)), (mode, m, el));
            // Past the last sample the mode reads E, while the mouse point stays at the last
            // sample's 50, 60.
            GazeReplay.GetPoint(300, ref mode, ref m, ref el, ref er);
            Assert.Equal(("E", new Point2D(50, 60)), (mode, m));
            // Restore leaves replay mode.
            GazeReplay.Restore();
            Assert.False(GazeReplay.IsReplayMode());
        }

        [Fact]
        public void GazeLogReadsBackThreeFieldsAndCommentsAppend()
        {
            long id = GazeSettings.Global.SessionId;
            // The tab splits the written text, so Content reads back only "hello".
            GazeLog.Write("Speak", "hello\tworld");
            // A row written without content reads back an empty Content.
            GazeLog.Write("Grid");
            Assert.True(GazeLog.Exists(id));
            var rows = GazeLog.Read(id);
            Assert.Equal(new[] { "Speak", "Grid" }, rows.Select(r => r.Action));
            Assert.Equal(new[] { "hello", "" }, rows.Select(r => r.Content));

            // Before any comment is written, ReadAllComments returns null.
            Assert.Null(GazeLog.ReadAllComments(id));
            GazeLog.WriteComments("first", id);
            // A second write appends rather than replaces, so both comments come back in order.
            GazeLog.WriteComments("second", id);
            Assert.Equal(new[] { "first", "second" }, GazeLog.ReadAllComments(id));
        }

        [Fact]
        public void PointAndSampleArithmetic()
        {
            // Dividing by zero returns the point unchanged.
            Assert.Equal(new Point2D(6, 4), new Point2D(6, 4) / 0);
            Assert.Equal(new Point2D(3, 2), new Point2D(6, 4) / 2);
            // * multiplies the points component by component: 2 × 4 and 3 × 5.
            Assert.Equal(new Point2D(8, 15), new Point2D(2, 3) * new Point2D(4, 5));
            // The expected distance for offsets 3 and -4 is 4.0.
            Assert.Equal(4.0, Point2D.Distance(new Point2D(0, 0), new Point2D(3, -4)));
            // Coordinates of 0.5 and -0.5 count as null, while 1.5 does not.
            Assert.True(new Point2D(0.5, -0.5).IsNull());
            Assert.False(new Point2D(1.5, 0).IsNull());

            var a = new GazeSample { RawEye = new Point2D(1, 2), CorrectedEye = new Point2D(3, 4), StD = 9 };
            var b = new GazeSample { RawEye = new Point2D(5, 6), CorrectedEye = new Point2D(7, 8) };
            // + and * act on both RawEye and CorrectedEye component by component; for example
            // (1,2) * (5,6) gives (5,12).
            Assert.Equal((new Point2D(6, 8), new Point2D(10, 12)), ((a + b).RawEye, (a + b).CorrectedEye));
            Assert.Equal((new Point2D(5, 12), new Point2D(21, 32)), ((a * b).RawEye, (a * b).CorrectedEye));
            // Copy carries StD over as well.
            Assert.Equal(9, a.Copy().StD);
        }

        /// <summary>
        /// IsValid needs both coordinates above 1: (1, 500) fails on x = 1, so the bound is strict,
        /// and a negative y fails too.
        /// </summary>
        [Theory]
        [InlineData(2, 2, true)]
        [InlineData(1, 500, false)]
        [InlineData(500, -3, false)]
        public void PointIsValidOnlyAboveOne(double x, double y, bool valid)
        {
            Assert.Equal(valid, new Point2D(x, y).IsValid());
        }

        [Fact]
        public void CalibrationModelIsSavedAndLoadedPerEye()
        {
            // Each eye's model file is named from the four-digit user id plus -left- or -right-.
            string left = Utilities.DirectoryCalibration + GazeSettings.User.Id.ToString("0000") + "-left-.txt";
            string right = Utilities.DirectoryCalibration + GazeSettings.User.Id.ToString("0000") + "-right-.txt";
            GazeTrackerCalibration.Reset();
            GazeTrackerCalibration.Load();
            // Load runs after Reset and before the files below are written, and it leaves the
            // tracker uncalibrated.
            Assert.False(GazeTrackerCalibration.IsCalibrated());

            // The left model has three lines and the right model one; calibration is reached once
            // both files parse.
            File.WriteAllText(left, Model(3, "0.01", "0", "1", "0", "0", "1"));
            File.WriteAllText(right, Model(1, "0.02", "-0.01"));
            GazeTrackerCalibration.Load();
            Assert.True(GazeTrackerCalibration.IsCalibrated());
            // Both files are closed again once read.
            Assert.False(TestHome.IsOpen(left) || TestHome.IsOpen(right));

            // A NaN coefficient rejects the file, which is replaced by a zero offset.
            File.WriteAllText(right, Model(1, "NaN", "0"));
            GazeTrackerCalibration.Load();
            Assert.False(GazeTrackerCalibration.IsCalibrated());
            // The rewritten file keeps the same format, with nK 1 and a and b both zero, so the
            // next Load can parse it.
            Assert.Contains("nK=\"1\"", File.ReadAllText(right));
            Assert.Contains("a=\"0\" b=\"0\"", File.ReadAllText(right));
        }

        /// <summary>
        /// Builds calibration XML with nK Line elements, taking a and b in pairs from ab, which
        /// must hold 2 × nK values.
        /// </summary>
        private static string Model(int nK, params string[] ab)
        {
            var lines = Enumerable.Range(0, nK).Select(i => $"<Line i=\"{i}\" a=\"{ab[2 * i]}\" b=\"{ab[2 * i + 1]}\"/>");
            return $"<Calibration nK=\"{nK}\" Scaling=\"True\"><Lines>{string.Concat(lines)}</Lines></Calibration>";
        }

        [Fact]
        public void IntelligentCompletesOncePerDwell()
        {
            GazeIntelligent.Reset();
            GazeIntelligent.AddSample(new Point2D(100, 100), new Point2D(200, 200));
            GazeIntelligent.AddSample(new Point2D(102, 102), new Point2D(0, 0));
            GazeIntelligent.AddSample(new Point2D(100, 100), new Point2D(202, 202));
            // The left samples (100,100), (102,102) and (100,100) average to an X of 100.67. The
            // right eye leaves out (0,0), so its samples (200,200) and (202,202) average to 201.
            // The entry takes target 110, 110.
            GazeIntelligent.CompleteSample(new Point2D(110, 110), 50);
            GazeIntelligent.AddSample(new Point2D(900, 900), new Point2D(900, 900));
            // A sample added after completion and a second target add nothing: each list still
            // holds one entry, so only one completion counts per dwell until ClearSample.
            GazeIntelligent.CompleteSample(new Point2D(500, 500), 50);

            GazeCollection l = Assert.Single(GazeIntelligent.GetCollectionLeft());
            GazeCollection r = Assert.Single(GazeIntelligent.GetCollectionRight());
            Assert.Equal(new Point2D(110, 110), l.Target);
            Assert.Equal(100.67, l.Sample.RawEye.X, 2);
            Assert.Equal(new Point2D(201, 201), r.Sample.RawEye);
            Assert.Equal((1, 1), (l.Sample.StD, r.Sample.StD));
            Assert.True(l.Validity && r.Validity);

            // Next dwell: samples spread wider than half the range are kept but not valid.
            GazeIntelligent.ClearSample();
            GazeIntelligent.AddSample(new Point2D(100, 100), new Point2D(0, 0));
            GazeIntelligent.AddSample(new Point2D(160, 100), new Point2D(0, 0));
            // Left samples 60 apart with a range of 50 give an entry at index 1 whose Validity is
            // false. The right samples are all (0,0), so no right entry is added.
            GazeIntelligent.CompleteSample(new Point2D(130, 100), 50);
            Assert.False(GazeIntelligent.GetCollectionLeft()[1].Validity);
            Assert.Single(GazeIntelligent.GetCollectionRight());

            // Reset empties both collections.
            GazeIntelligent.Reset();
            Assert.Empty(GazeIntelligent.GetCollectionLeft());
            Assert.Empty(GazeIntelligent.GetCollectionRight());
        }

        [Fact]
        public void SmoothingAveragesValidGazeWithinWindow()
        {
            // Only differences from t are compared with the 500 window.
            long t = 1L << 40;
            GazeMeasure m = Measure(100, 100, 0.3);
            Smoothing.MeasureSmoothing(ref m, t, 500);
            m = Measure(200, 300, 0.4);
            Smoothing.MeasureSmoothing(ref m, t + 100, 500);
            // Both measures lie within 500 of each other, so the left gaze is the mean of
            // (100,100) and (200,300), which is (150,200). The eye value is not averaged and stays
            // 0.4.
            Assert.Equal(new Point2D(150, 200), m.Gaze.Left);
            Assert.Equal(0.4, m.Eye.Left.X);

            // At t + 550 the first measure has left the window; an invalid left eye is passed on.
            m = Measure(400, 400, 0.5);
            m.Gaze.Left = new Point2D(0, 0);
            // At t + 550 the first measure is 550 old and drops out of the window. The right gaze
            // averages (200,300) and (400,400) to give (300,350), while the left gaze set to (0,0)
            // comes back as (0,0).
            Smoothing.MeasureSmoothing(ref m, t + 550, 500);
            Assert.Equal(new Point2D(0, 0), m.Gaze.Left);
            Assert.Equal(new Point2D(300, 350), m.Gaze.Right);
        }

        /// <summary>
        /// Builds a measure with both gazes at one point and the left eye at (eye, eye).
        /// </summary>
        private static GazeMeasure Measure(double x, double y, double eye)
        {
            GazeMeasure m = new GazeMeasure();
            m.Gaze.Left = m.Gaze.Right = new Point2D(x, y);
            m.Eye.Left = new Point2D(eye, eye);
            return m;
        }
    }
}
