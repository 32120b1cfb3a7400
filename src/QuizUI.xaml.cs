using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GazeSpeaker
{
    /// <summary>
    /// Editor of the quiz and their questions
    /// </summary>
    public partial class QuizUI : Window
    {
        readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public QuizUI()
        {
            InitializeComponent();

            // select first
            this.ListQuiz.SelectedIndex = 0;
            // Setting both indexes raises the selection handlers, which set the data contexts of
            // the blocks.
            this.ListQuestions.SelectedIndex = 0;
        }

        /// <summary>
        ///  Quiz addition
        /// </summary>
        private void QuizAdd(object sender, RoutedEventArgs e)
        {
            try 
            {
                Quiz q = new Quiz();
                // Save names the file from Id
                q.Id = GridModel.GenerateGridId();
                GridQuiz.AllQuiz.Add(q);
                ListQuiz.Items.Refresh();

                // select the last quiz
                ListQuiz.SelectedIndex = GridQuiz.AllQuiz.Count - 1;
            }
            catch (Exception ex)
            {
                log.Error("quiz add", ex);
            }
        }

        /// <summary>
        ///  Quiz delete
        /// </summary>
        private void QuizDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                Quiz q = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningQuizDelete + " " + q.Title + " (Id=" + q.Id + ")",
                                                          Localization.Strings.Warning, MessageBoxButton.OKCancel);
                // Removal happens only after OK, and the selection then returns to the first
                // entry. A user quiz loses its file too; system and global quizzes are only taken
                // out of the list until the next Load.
                if (result == MessageBoxResult.OK)
                {
                    GridQuiz.AllQuiz.RemoveAt(ListQuiz.SelectedIndex);
                    ListQuiz.Items.Refresh();
                    ListQuiz.SelectedIndex = 0;
                    string f = Utilities.DirectoryQuizUser + q.Id + ".xml";
                    if (q.Type == QuizType.User && System.IO.File.Exists(f))
                        System.IO.File.Delete(f);
                }
            }
            catch (Exception ex)
            {
                log.Error("quiz delete", ex);
            }
        }

        /// <summary>
        ///  Question addition
        /// </summary>
        private void QuestionAdd(object sender, RoutedEventArgs e)
        {
            try
            {
                Quiz q = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                QuizQuestion question = new QuizQuestion();
                // pass the media to the QuizQuestion, as Quiz.Load does
                question.Media = q.Media;
                q.Questions.Add(question);
                ListQuestions.Items.Refresh();
                ListQuestions.SelectedIndex = q.Questions.Count - 1;
            }
            catch (Exception ex)
            {
                log.Error("question add", ex);
            }
        }

        /// <summary>
        ///  Question delete
        /// </summary>
        private void QuestionDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                Quiz q = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                QuizQuestion question = q.Questions[ListQuestions.SelectedIndex];
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningQuizQuestionDelete + " " + question.Question,
                                                          Localization.Strings.Warning, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    q.Questions.RemoveAt(ListQuestions.SelectedIndex);
                    ListQuestions.Items.Refresh();
                    ListQuestions.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                log.Error("question delete", ex);
            }
        }


        /// <summary>
        ///  Select a photo for the quiz (its icon) or for the question shown (its image)
        /// </summary>
        private void SelectPhoto(object sender, RoutedEventArgs e)
        {
            try
            {
                Quiz q = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.InitialDirectory = System.IO.Path.GetFullPath(Utilities.DirectoryQuizMedia + q.Media);

                dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.tif;...";

                // Display OpenFileDialog by calling ShowDialog method 
                Nullable<bool> result = dlg.ShowDialog();

                // Icon and Image are file names in the quiz media folder
                if (result == true)
                {
                    string f = System.IO.Path.GetFileName(dlg.FileName);
                    QuizQuestion question = ((FrameworkElement)sender).DataContext as QuizQuestion;
                    if (question != null) question.Image = f;
                    else q.Icon = f;
                }
            }
            catch (Exception ex)
            {
                log.Error("SelectPhoto", ex);
            }
        }

        /// <summary>
        ///  Exit 
        /// </summary>
        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                // User quizzes are saved before leaving, into the user's quiz folder
                GridQuiz.Save();
                // back to main
                Navigation.SwitchToMain(this);
            }
            catch (Exception ex)
            {
                log.Error("exit", ex);
            }
        }

        /// <summary>
        ///  Click Select
        /// </summary>
        private void Select1(object sender, MouseButtonEventArgs e)
        {
            // Select1 to Select4 map the four answer labels to answer numbers 1 to 4.
            Select(1);
        }

        /// <summary>
        ///  Click Select
        /// </summary>
        private void Select2(object sender, MouseButtonEventArgs e)
        {
            Select(2);
        }

        /// <summary>
        ///  Click Select
        /// </summary>
        private void Select3(object sender, MouseButtonEventArgs e)
        {
            Select(3);
        }

        /// <summary>
        ///  Click Select
        /// </summary>
        private void Select4(object sender, MouseButtonEventArgs e)
        {
            Select(4);
        }

        /// <summary>
        ///  Update a model
        /// </summary>
        private void Select(int i)
        {
            try
            {
                // The guards on empty quiz and question lists keep the indexing below from running
                // on empty collections.
                if (GridQuiz.AllQuiz.Count > 0)
                {
                    Quiz q = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                    if (q.Questions.Count > 0)
                    {
                        // update correct answer
                        QuizQuestion question = q.Questions[ListQuestions.SelectedIndex];
                        // Correct stores the 1-based answer number, 1 to 4.
                        question.Correct = i;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("exit", ex);
            }
        }

        /// <summary>
        ///  Selection of new quiz
        /// </summary>
        private void QuizSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (GridQuiz.AllQuiz.Count > 0)
                {
                    // avoid exceeding limits
                    ListQuiz.SelectedIndex = Math.Max(0, Math.Min(ListQuiz.SelectedIndex, GridQuiz.AllQuiz.Count));

                    // Both blocks share the selected quiz. ListQuestions takes its items from that
                    // quiz's Questions. The question block is emptied until a question of that
                    // quiz is selected.
                    QuestionBlock.DataContext = null;
                    QuizBlock.DataContext = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                    ListQuestionsBlock.DataContext = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                }
            }
            catch (Exception ex)
            {
                log.Error("selection changed", ex);
            }
        }

        /// <summary>
        ///  Selection of new question
        /// </summary>
        private void QuestionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (GridQuiz.AllQuiz.Count > 0)
                {
                    Quiz q = GridQuiz.AllQuiz[ListQuiz.SelectedIndex];
                    if (q.Questions.Count > 0)
                    {
                        // avoid exceeding limits
                        ListQuestions.SelectedIndex = Math.Max(0, Math.Min(ListQuestions.SelectedIndex, q.Questions.Count));

                        QuestionBlock.DataContext = q.Questions[ListQuestions.SelectedIndex];
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("selection changed", ex);
            }
        }

        /// <summary>
        ///  Create Path for a media
        /// </summary>
        private void QuizCreatePath(object sender, RoutedEventArgs e)
        {
            try
            {
                GridPathUI ui = new GridPathUI(Utilities.DirectoryQuizMedia);
                ui.Owner = this;
                // ShowDialog blocks until the folder dialog closes.
                ui.ShowDialog();

                // force list update after potentially changing folder
                GridQuiz.LoadMediaList();
                ListMedia.Items.Refresh();
            }
            catch (Exception ex)
            {
                log.Error("GridCreatePath", ex);
            }
        }
    }
}
