/*
 * Keeps the quiz catalogue and one game in progress as shared static state. Load fills AllQuiz
 * from the user folder, then the current language's system folder, then the global folder.
 * DefineQuiz picks a quiz by id, builds the question list from the user settings and resets the
 * score. The screen then reads the current question through the getters, records a choice with
 * SetAnswerQuiz, switches result mode on to show feedback, and calls NextQuestion to move on. A
 * separate paging cursor walks AllQuiz for a list display; GetQuiz(int) moves its end mark, which
 * NextPage uses as the next starting point.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Drawing;

using log4net;

namespace GazeSpeaker
{
	public static class GridQuiz
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Sub-folder paths relative to the quiz media root, each ending in a backslash;
		/// GetMediaIndex returns a position in this list.
		/// </summary>
		public static List<string> MediaList = new List<string>(); 
		public static List<Quiz> AllQuiz = new List<Quiz>(); // all quiz
		/// <summary>
		/// Filled by GenerateQuestionList and indexed by _questionIndex; random mode gives at most
		/// min(QuizNumber, question count) entries, sequential mode exactly QuizNumber.
		/// </summary>
		private static List<QuizQuestion> _questionList = new List<QuizQuestion>(); // list of questions asked in the game in a quiz

        /// <summary>
        /// Zero-based position of CurrentQuestion in _questionList; GetScore also uses it as the
        /// number of questions already finished.
        /// </summary>
        private static int _questionIndex = 0;
        private static int _score = 0;
		private static int _speedQuiz = -1;

		private static Quiz CurrentQuiz = null;    // current quiz
		private static QuizQuestion CurrentQuestion = null;
         
		/// <summary>
		/// True while the answer feedback is shown; GetScore then counts the current question as
		/// answered, and NextQuestion switches it off.
		/// </summary>
		private static bool _resultMode = false;
		/// <summary>
		/// Cursor for sequential mode; DefineQuiz sets it to 0 after building the list, so the next
		/// list again starts at the first question.
		/// </summary>
		private static int _sequentialIndex = 0;

		private static int _givenAnswer = -1; // last answer given -1 no answer given
		private static bool _answerCorrect = false; 

		/// <summary>
		/// Paging cursor over AllQuiz: _start is the first index on the page, _end the index last
		/// handed out by GetQuiz(int), and _size the page length given to SetSize.
		/// </summary>
		private static int _start = 0;
		private static int _end = 0;
		private static int _size = 0;

        /// <summary>
        /// Load all quiz and media definition
        /// </summary>
        public static void Load()
        {
            // An exception here ends the whole load, leaving AllQuiz with the quizzes added before
            // the failure.
            try
            {
				// The media list is refreshed first and has its own error handling, so a bad media
				// folder does not stop the quiz load.
				LoadMediaList();

                // Clearing first lets Load run again without duplicating quizzes.
                AllQuiz.Clear();
				// The user's quizzes (QuizType.User by default) come first, so missing system
				// folders below do not hide them.
				if (System.IO.Directory.Exists(Utilities.DirectoryQuizUser))
					foreach (string f in System.IO.Directory.GetFiles(Utilities.DirectoryQuizUser, "*.xml"))
					{
						Quiz quiz = new Quiz();
						quiz.Load(f);
						AllQuiz.Add(quiz);
					}
                // All Quiz for current language
				// System quizzes for the current language are added before the global ones, so
				// they come first in the paged list. A missing language folder skips only them.
				if (System.IO.Directory.Exists(Utilities.DirectoryQuizSystem + GazeLanguages.CurrentLanguage() + "/"))
					foreach (string f in System.IO.Directory.GetFiles(Utilities.DirectoryQuizSystem + GazeLanguages.CurrentLanguage() + "/", "*.xml"))
                {
                    Quiz quiz = new Quiz();
                    quiz.Load(f);
					quiz.Type = QuizType.System;
                    AllQuiz.Add(quiz);
                }
				// All Quiz Global
				if (!System.IO.Directory.Exists(Utilities.DirectoryQuizSystem + "global/"))
					return;

				foreach (string f in System.IO.Directory.GetFiles(Utilities.DirectoryQuizSystem + "global/", "*.xml"))
				{
					Quiz quiz = new Quiz();
					quiz.Load(f);
					quiz.Type = QuizType.Global;
					AllQuiz.Add(quiz);
				}
			}
			catch (Exception e)
            {
                log.Error("load", e);
            }
        }
		/// <summary>
		/// Save the user quizzes into the user's quiz folder
		/// </summary>
		public static void Save()
		{
			try
			{
				// Creating the folder first lets the first save succeed when it does not exist
				// yet.
				System.IO.Directory.CreateDirectory(Utilities.DirectoryQuizUser);
				// Only User quizzes are written; System and Global ones stay in their own folders
				// untouched.
				foreach (Quiz q in AllQuiz)
					if (q.Type == QuizType.User) q.Save(Utilities.DirectoryQuizUser);
			}
			catch (Exception e)
			{
				log.Error("save", e);
			}
		}
		public static void LoadMediaList()
		{
			try
			{
				MediaList.Clear();
				string root = Utilities.DirectoryQuizMedia;

				// Searches every nesting level and strips the root prefix, so a root of media/
				// with a folder media/animals is stored as animals\.
				foreach (string s in System.IO.Directory.GetDirectories(root, "*.*", System.IO.SearchOption.AllDirectories))
					MediaList.Add(s.Substring(root.Length, s.Length - root.Length)+"\\");
			}
			catch (Exception e)
			{
				log.Error("LoadMediaList", e);
			}
		}
		/// <summary>
		/// Define a new quiz to play and start this quiz
		/// </summary>
		/// <param name="id"></param>
		public static void DefineQuiz(string id)
        {
            try
            {
                // First quiz with a matching Id wins; when none matches, the current quiz and game
                // state are left as they were.
                foreach (Quiz q in AllQuiz)
                {
                    if (q.Id == id)
                    { 
                        CurrentQuiz = q;
						// Must follow the assignment above, because the list is built from
						// CurrentQuiz.Questions.
						GenerateQuestionList();
						// An empty question list leaves no current question, and the fields below
						// are reset all the same.
						CurrentQuestion = _questionList.FirstOrDefault();
                        _questionIndex = 0;
						_score = 0;
                        _givenAnswer = -1;
                        _answerCorrect = false;
						_resultMode = false;
						_sequentialIndex = 0;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("load", e);
            }
        }
		/// <summary>
		/// Generate a list of questions depending on user preference
		/// </summary>
		private static void GenerateQuestionList()
		{ 
			try
			{
				_questionList.Clear();
				List<int> questionIndices=new List<int>();
				if (GazeSettings.User.QuizRandom)
				{
					// Draws distinct indices by redrawing duplicates; capping at the question
					// count lets the loop finish, so QuizNumber 10 over 4 questions gives all 4 in
					// random order.
					int count = CurrentQuiz.Questions.Count();
					Random random = new Random();
					int number = Math.Min(GazeSettings.User.QuizNumber, count);
					for (int j = 0; j < number; j++)
					{
						int curValue = random.Next(0, count);
						while (questionIndices.Exists(value => value == curValue))
						{
							curValue = random.Next(0, count);
						}
						questionIndices.Add(curValue);
					}
				}
				else
				{
					// Sequential mode cycles from _sequentialIndex and wraps past the last question, so
					// QuizNumber 5 over 3 questions gives 0, 1, 2, 0, 1, with repeats.
					for (int j = 0; j < GazeSettings.User.QuizNumber; j++)
					{
						int curValue = _sequentialIndex;
						questionIndices.Add(_sequentialIndex);
						_sequentialIndex++;
						if (_sequentialIndex > CurrentQuiz.Questions.Count() - 1) _sequentialIndex = 0;
					}
				}
				// Turns the indices into question objects; in sequential mode the same question
				// can appear more than once.
				for (int i=0;i<questionIndices.Count;i++) _questionList.Add(CurrentQuiz.Questions[questionIndices[i]]);    
			}
			catch (Exception e)
			{
				log.Error("load", e);
			} 
		}
        public static void SetAnswerQuiz(string answer)
        {
            try
            {
				// Answers are numbered from 1, matching GetAnswer; each call that matches Correct
				// adds one point to the score.
				_givenAnswer =  Utilities.IntParse(answer); 
                if (CurrentQuestion.Correct == _givenAnswer)
                {
                    _answerCorrect = true;
					_score++;
                }
                else
                    _answerCorrect = false;
            }
            catch (Exception e)
            {
                log.Error("load", e);
            }
        }
		public static void SetResultMode(bool m)
		{
			_resultMode = m;
		}
		public static bool GetResultMode()
		{ 
			return _resultMode;
		}
        public static string GetScore()
        {
            try
            {
                if (CurrentQuiz == null) return "";
				// Example: with one correct answer on the second question (index 1), result mode
				// shows "1 / 2"; after NextQuestion moves to index 2 the display stays "1 / 2"
				// until that question is answered.
				if (_resultMode)
					return _score.ToString() + " / " + (_questionIndex+1).ToString();
				else
					return _score.ToString() + " / " + _questionIndex.ToString();
            }
            catch (Exception e)
            {
                log.Error("load", e);
            }
            return "";
        }
		/// <summary>
		/// A question has 4 answers
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
        public static string GetAnswer(int i)
        {
            try
            {
                // Answer numbers 1 to 4 map to Answers[0] to Answers[3]; any other number, or no
                // quiz, gives an empty string.
                if (CurrentQuiz != null && (i >= 1 && i <= 4))
                    return CurrentQuestion.Answers[i - 1];
            }
            catch (Exception e)
            {
                log.Error("load", e);
            }
            return "";
        }
		public static string GetAnswerImage(int i)
		{
			try
			{
				if (CurrentQuiz != null && (i >= 1 && i <= 4))
				{
					// An empty image name stays empty; any other name is prefixed with the quiz's
					// media folder.
					string s=CurrentQuestion.Images[i-1];
					if (s.Length > 0) s = CurrentQuiz.Media + s;
					return s;
				}
					
			}
			catch (Exception e)
			{
				log.Error("load", e);
			}
			return "";
		}
		public static int GetCorrectAnswer()
        {
            try
            {
				if (CurrentQuiz != null )
					return CurrentQuestion.Correct;
            }
            catch (Exception e)
            {
                log.Error("GetCorrectAnswer", e);
            }
            // 0 is returned when no quiz is set; real answers are numbered from 1.
            return 0;
        }
		public static int GetMyAnswer()
		{
			try
			{
				// -1 until an answer is recorded for the current quiz.
				if (CurrentQuiz != null)
					return _givenAnswer;
			}
			catch (Exception e)
			{
				log.Error("GetMyAnswer", e);
			}
			return 0;
		}
		public static bool IsCorrectAnswer()
        {
            try
            {
                if (CurrentQuiz != null)
                    return _answerCorrect;
            }
            catch (Exception e)
            {
                log.Error("IsCorrectAnswer", e);
            }
            return false;
        }
        public static bool IsCorrectAnswer(int i)
        {
            try
            {
                if (CurrentQuiz != null)
                    return CurrentQuestion.Correct == i;
            }
            catch (Exception e)
            {
                log.Error("IsCorrectAnswer(i)", e);
            }
            return false;
        }
		public static string GetQuestion()
        {
            try
            {
                if (CurrentQuiz != null)
					return CurrentQuestion.Question;
            }
            catch (Exception e)
            {
                log.Error("GetQuestion", e);
            }
            return "";
        }
		public static int GetQuestionIndex()
		{
			try
			{
				if (CurrentQuiz != null)
					return _questionIndex;
			}
			catch (Exception e)
			{
				log.Error("GetQuestionIndex", e);
			}
			return 0;
		}
		/// <summary>
		/// Number of questions played: QuizNumber or the quiz's question count, whichever is smaller,
		/// as in NextQuestion.
		/// </summary>
		public static int GetQuestionCount()
		{
			try
			{
				if (CurrentQuiz != null)
					return Math.Min(GazeSettings.User.QuizNumber, CurrentQuiz.Questions.Count);
			}
			catch (Exception e)
			{
				log.Error("GetQuestionCount", e);
			}
			return 0;
		}
		public static string GetImage()
        {
            try
            {
                if (CurrentQuiz == null) return "";
                // An empty image name returns an empty string rather than the bare media folder.
                if (CurrentQuestion.Image == "") return "";
				return CurrentQuiz.Media + CurrentQuestion.Image;
            }
            catch (Exception e)
            {
                log.Error("GetImage", e);
            }
            return "";
        }  
        public static bool NextQuestion()
        {
            try
            {
                if (CurrentQuiz == null) return false;               
                // Moves on only while the next index is below both QuizNumber and the question
                // count; with QuizNumber 10 and 3 questions, indices 0, 1, 2 are played, then this
                // returns false.
                if ((_questionIndex+1 < GazeSettings.User.QuizNumber) && (_questionIndex + 1) < CurrentQuiz.Questions.Count)
                    {
                        _questionIndex++;
						CurrentQuestion = _questionList[_questionIndex];
						_resultMode = false;
                    }
                else
                   return false;
            }
            catch (Exception e)
            {
                log.Error("NextQuestion", e);
            }
			// Reached after a move to the next question, so true means another question is ready.
			return true;
        }
		public static int GetMediaIndex(string media)
		{
			try
			{
				if (MediaList.Count < 1) return -1;
				int j = 0;
				// Compares with slashes removed and lower case, so "Animals/" matches the stored
				// "animals\"; the result is the list position, or -1 when nothing matches.
				string s = media.Replace("/","").Replace("\\","").ToLower();
				foreach (string m in MediaList)
				{
					string v=m.Replace("\\","").Replace("/","").ToLower();
					if (s == v) return j;
					j++;
				}
				return -1;
			}
			catch (Exception e)
			{
				log.Error("GetMediaIndex", e);
			}
			return -1;
		}
		#region Quiz List

		/// <summary>
		/// Puts the paging cursor back on the first page; call it before SetSize and the first
		/// GetQuiz calls of a new list.
		/// </summary>
		public static void Reset()
		{ 
			_start=0;
			_end=0;
			_size=0;
 		}
		public static bool IsPreviousPage()
		{
			return (_start > 0);
		}
		public static bool IsNextPage()
		{
			// True while some quiz lies after the last one handed out by GetQuiz(int).
			return (_end < AllQuiz.Count - 1);
		}
		public static void SetSize(int size)
		{
			_size = size;
		}
		public static void PreviousPage()
		{
			try
			{
				if (_start > 0)
				{
					// Steps back one page length; a result of 1 is forced to 0, so with size 6 a
					// start of 6 or 7 goes to 0.
					_start = Math.Max(0, _start - _size);
					if (_start == 1) _start = 0;
					// _end restarts at _start and is pushed forward again by the GetQuiz calls
					// that fill the page.
					_end = _start;
				}
			}
			catch (Exception e)
			{
				log.Error("PreviousPage", e);
			}
		}
		public static void NextPage()
		{
			try
			{
				if (_end < AllQuiz.Count - 1)
				{
					// The next page begins right after the last quiz fetched, so its start follows
					// how many items the display actually asked for.
					_start = _end + 1;
					_end = _start;
				}
			}
			catch (Exception e)
			{
				log.Error("NextPage", e);
			}
		}
		public static bool EndList(int rank)
		{
			try
			{
				if (AllQuiz != null)
				{
					// rank is an offset inside the current page, added to _start to index AllQuiz.
					int i = _start + rank;
					if (i >= 0 && i < AllQuiz.Count()) return false;
				}
			}
			catch (Exception e)
			{
				log.Error("EndList", e);
			}
			return true;
		}
		public static Quiz GetQuiz(int rank)
		{
			try
			{
				if (AllQuiz != null)
				{
					int i = _start + rank;
					if (i >= 0 && i < AllQuiz.Count())
					{
						// Records the latest index handed out, which NextPage and IsNextPage rely
						// on.
						_end = i;
						return AllQuiz[i];
					}
				}
			}
			catch (Exception e)
			{
				log.Error("Get Quiz int", e);
			}
			return null;
		}
		/// <summary>
		/// Get quiz definition depending on quiz id. can return null
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static Quiz GetQuiz(string id)
		{
			try
			{
				if (AllQuiz != null)
				{
					foreach (Quiz quiz in AllQuiz)
					{
						// The first quiz with a matching Id is returned; null when none matches.
						if (quiz.Id == id) return quiz;
					}
				}
			}
			catch (Exception e)
			{
				log.Error("Get Quiz string", e);
			}
			return null;
		}
		#endregion
		
		}
}
