/*
 * Saves a quiz built in memory to XML and reads it back, and plays it through GridQuiz to check
 * the order of questions, the score and where play ends. It also checks that user quizzes are
 * saved and listed by Load, and that a saved media folder comes back with the same index. Each
 * test runs in the shared "GazeSpeaker" collection, so the static GazeSettings.User and
 * GridQuiz.AllQuiz it changes are not touched by other test classes at the same time. Play sets
 * the user's quiz options before DefineQuiz starts a quiz, so the length and order of each game
 * follow from those two settings.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GazeSpeaker.Tests
{
    [Collection("GazeSpeaker")]
    public class QuizTests
    {
        public QuizTests()
        {
            // The quiz options are read from GazeSettings.User, so a user object is made only when
            // none exists yet; a user left by another test is reused as it is.
            if (GazeSettings.User == null) GazeSettings.User = new UserSettings();
        }

        /// <summary>
        /// Builds a quiz with count questions named Q0, Q1 and so on, each with the answers a to d
        /// and answer 2 marked correct. The id names the saved file, which is why the round-trip
        /// test loads id + ".xml".
        /// </summary>
        static Quiz Sample(string id, int count)
        {
            Quiz q = new Quiz();
            q.Id = id;
            q.Title = "Title " + id;
            for (int i = 0; i < count; i++)
            {
                QuizQuestion qq = new QuizQuestion();
                qq.Question = "Q" + i;
                qq.A1 = "a"; qq.A2 = "b"; qq.A3 = "c"; qq.A4 = "d";
                qq.Correct = 2;
                q.Questions.Add(qq);
            }
            return q;
        }

        static void Play(Quiz q, bool random, int number)
        {
            // The options are set before DefineQuiz is called, and AllQuiz is left holding only q,
            // so the lookup by q.Id cannot pick a quiz left over from an earlier test.
            GazeSettings.User.QuizRandom = random;
            GazeSettings.User.QuizNumber = number;
            GridQuiz.AllQuiz.Clear();
            GridQuiz.AllQuiz.Add(q);
            GridQuiz.DefineQuiz(q.Id);
        }

        [Fact]
        public void SaveThenLoadKeepsQuizAndQuestions()
        {
            // The user quiz folder is created first because Save writes into it and another test
            // deletes it.
            string dir = Utilities.DirectoryQuizUser;
            Directory.CreateDirectory(dir);
            Quiz q = Sample("roundtrip", 2);
            q.Description = "desc";
            // Only the first question gets a main image, only its third answer gets an image, and
            // the second question's correct answer moves to 4, so each assert can tell which field
            // a value was written to.
            q.Questions[0].Image = "cat.jpg";
            q.Questions[0].I3 = "dog.png";
            q.Questions[1].Correct = 4;
            q.Save(dir);

            Quiz r = new Quiz();
            r.Load(dir + "roundtrip.xml");
            // The loaded file must be closed again; TestHome.IsOpen checks this through the
            // process's open descriptors.
            Assert.False(TestHome.IsOpen(dir + "roundtrip.xml"));
            Assert.Equal(("roundtrip", "Title roundtrip", "desc"), (r.Id, r.Title, r.Description));
            Assert.Equal(2, r.Questions.Count);
            Assert.Equal(new[] { "a", "b", "c", "d" }, r.Questions[0].Answers);
            // Images lists the four answer images in order: I3 comes back third, and the unset
            // images come back as empty strings.
            Assert.Equal(new[] { "", "", "dog.png", "" }, r.Questions[0].Images);
            Assert.Equal(("cat.jpg", 2, 4, ""), (r.Questions[0].Image, r.Questions[0].Correct, r.Questions[1].Correct, r.Questions[1].Image));
        }

        /// <summary>
        /// Without random, the number of questions asked is the smaller of QuizNumber and the quiz
        /// size: a number of 2 asks Q0 and Q1, and 5 on three questions asks all three. With random
        /// the order is not fixed, so that case passes null and only the sorted list is compared.
        /// </summary>
        [Theory]
        [InlineData(false, 2, new[] { "Q0", "Q1" })]
        [InlineData(false, 5, new[] { "Q0", "Q1", "Q2" })]
        [InlineData(true, 5, null)]
        public void DefineQuizPlaysQuestionsUntilTheEnd(bool random, int number, string[] expected)
        {
            Play(Sample("play", 3), random, number);
            // The first question is current right after DefineQuiz. NextQuestion moves on and
            // returns false once no question is left, so the loop collects each asked question
            // once.
            var asked = new System.Collections.Generic.List<string> { GridQuiz.GetQuestion() };
            while (GridQuiz.NextQuestion()) asked.Add(GridQuiz.GetQuestion());
            if (expected != null) Assert.Equal(expected, asked);
            else Assert.Equal(new[] { "Q0", "Q1", "Q2" }, asked.OrderBy(s => s));
        }

        [Fact]
        public void ShortQuizScoresAndEndsAtItsLastQuestion()
        {
            // 3 questions while QuizNumber is 5: the engine leaves the grid when index reaches count - 1
            Play(Sample("short", 3), false, 5);
            // The count is 3, the size of the quiz, and not QuizNumber 5.
            Assert.Equal(3, GridQuiz.GetQuestionCount());
            // The answer is passed as text; "2" matches the Correct = 2 set by Sample.
            GridQuiz.SetAnswerQuiz("2");
            GridQuiz.SetResultMode(true);
            Assert.True(GridQuiz.IsCorrectAnswer());
            // The score reads as correct / answered, so one right answer gives 1 / 1.
            Assert.Equal("1 / 1", GridQuiz.GetScore());
            Assert.True(GridQuiz.NextQuestion());
            // Moving to the next question leaves the score as it was.
            Assert.Equal("1 / 1", GridQuiz.GetScore());
            GridQuiz.SetAnswerQuiz("3");
            GridQuiz.SetResultMode(true);
            Assert.False(GridQuiz.IsCorrectAnswer());
            // A wrong answer adds only to the answered count, giving 1 / 2.
            Assert.Equal("1 / 2", GridQuiz.GetScore());
            Assert.True(GridQuiz.NextQuestion());
            // After two moves the index is 2, which is count - 1, so the last question is current
            // and a further NextQuestion returns false.
            Assert.False(GridQuiz.GetQuestionIndex() < GridQuiz.GetQuestionCount() - 1);
            Assert.False(GridQuiz.NextQuestion());
        }

        [Fact]
        public void UserQuizzesAreSavedAndListedByLoad()
        {
            // The folder is deleted so that Load finds only what this test saves.
            if (Directory.Exists(Utilities.DirectoryQuizUser)) Directory.Delete(Utilities.DirectoryQuizUser, true);
            Quiz system = Sample("sysquiz", 1);
            system.Type = QuizType.System;
            GridQuiz.AllQuiz.Clear();
            GridQuiz.AllQuiz.Add(Sample("myquiz", 1));
            GridQuiz.AllQuiz.Add(system);
            GridQuiz.Save();
            // The system quiz gets no file in the user folder, while the user quiz does.
            Assert.False(File.Exists(Utilities.DirectoryQuizUser + "sysquiz.xml"));
            // Load lists the user's quizzes first; here it stops after them, at the system
            // folders, because GazeLanguages needs PresentationCore.
            GridQuiz.Load();
            // Assert.Single also returns the one quiz, so its fields can be checked next.
            Quiz r = Assert.Single(GridQuiz.AllQuiz);
            Assert.Equal(("myquiz", QuizType.User, "Q0"), (r.Id, r.Type, r.Questions[0].Question));
        }

        [Fact]
        public void SavedMediaFolderComesBackAsTheSameFolder()
        {
            Directory.CreateDirectory(Utilities.DirectoryQuizMedia + "Animals");
            Directory.CreateDirectory(Utilities.DirectoryQuizMedia + "Birds");
            GridQuiz.LoadMediaList();
            // Two media folders exist, so the position of Animals in MediaList is a real lookup
            // and not just the first entry.
            int animals = GridQuiz.MediaList.FindIndex(m => m.StartsWith("Animals"));
            Quiz q = Sample("media", 1);
            q.Media = "Animals\\";
            Directory.CreateDirectory(Utilities.DirectoryQuizUser);
            q.Save(Utilities.DirectoryQuizUser);

            Quiz r = new Quiz();
            r.Load(Utilities.DirectoryQuizUser + "media.xml");
            // The test expects Load to give back the saved Media string, and as MediaIndex the
            // position Animals had in MediaList after LoadMediaList.
            Assert.Equal(("Animals\\", animals), (r.Media, r.MediaIndex));
        }
    }
}
