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
                GridQuiz.AllQuiz.Add(q);

                // select the last quiz
                ListQuiz.SelectedIndex = GridQuiz.AllQuiz.Count - 1;
            }
            catch (Exception ex)
            {
                log.Error("quiz add", ex);
            }
        }

        /// <summary>
        ///  Contact delete
        /// </summary>
        private void QuizDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                Contact c = GazeContacts.MyContacts[ListQuiz.SelectedIndex];
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningContactDelete + " " + c.Name + " (Id=" + c.Id + ")",
                                                          Localization.Strings.Warning, MessageBoxButton.OKCancel);
                // Removal happens only after OK, and the selection then returns to the first
                // entry.
                if (result == MessageBoxResult.OK)
                {
                    GazeContacts.MyContacts.RemoveAt(ListQuiz.SelectedIndex);
                    ListQuiz.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                log.Error("quiz delete", ex);
            }
        }


        /// <summary>
        ///  Select a photo for the quiz
        /// </summary>
        private void SelectPhoto(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.tif;...";

                // Display OpenFileDialog by calling ShowDialog method 
                Nullable<bool> result = dlg.ShowDialog();

                // Get the selected file name and display in a TextBox 
                if (result == true)
                {
                    GazeContacts.MyContacts[ListQuiz.SelectedIndex].Photo = dlg.FileName;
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
                    // quiz's Questions.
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
            }
            catch (Exception ex)
            {
                log.Error("GridCreatePath", ex);
            }
        }
    }
}
