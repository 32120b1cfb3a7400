/*
 * Builds one cell of a paged quiz list, placed by its rank in the grid. The first cell becomes a
 * previous-page button and the last a next-page button when GridQuiz has such pages; other cells
 * show a quiz icon and title and set the ref outputs so choosing the cell selects that quiz. A
 * cell past the end of the list is marked as not gaze-selectable. rank is incremented for the next
 * cell unless edit mode or an exception ends the constructor first.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
  public class CellControlQuizExplorer: CellControl
  {
    private int _rank;

    private TextBlock _text;
    private TextBlock _mask;
    private Image _image;

    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private static string[] DirectoryExtension = new string[] { ".dir" };
    private static string[] BookExtension = new string[] { ".html", ".epub" };
    private static string[] ImageExtension = new string[] { ".png", ".jpg", ".gif" };
    
    private static string[] VideoExtension = new string[] { ".avi", ".mpg", ".mp4", ".wmv" , ".mov" };
    private static string[] MusicExtension = new string[] { ".mp3" };

    public CellControlQuizExplorer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode, ref int rank, ref bool noGaze, ref string callGrid, ref string action, ref string actionValue, int count)
      : base(g, area)
    {
      try
      {
        _rank = rank;

        if (editMode)
        {
          Label label = CellDisplayParts.EmptyBox(area, "Quiz");
          Container.Children.Add(label);
          return;
        }

        // Outputs are reset first so a cell that shows nothing carries no grid or action value
        // passed in by the caller.
        noGaze = false;
        callGrid = "";
        action = "";
        actionValue = "";

        // count - 2 is passed as the page size, matching the two cells at rank 0 and count - 1
        // that can hold the paging buttons.
        GridQuiz.SetSize(count - 2);

        // When a previous page exists, rank 0 is the button, so list indexes shift down by one:
        // rank 3 shows list item 2.
        int previous = 0;
        if (GridQuiz.IsPreviousPage()) previous = 1; 

        if (_rank == 0 && GridQuiz.IsPreviousPage())
        {
          action = "QuizExplorerPrevious";
          _image = CellDisplayParts.Frame(area, GazeThemes.Theme.ImagePrevious);
          Container.Children.Add(_image);
        }
        else if (_rank == count - 1 && GridQuiz.IsNextPage())
        {
          action = "QuizExplorerNext";
          _image = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageNext);
          Container.Children.Add(_image);
        }
        else if (!GridQuiz.EndList(rank - previous))
        {
          Quiz quiz = GridQuiz.GetQuiz(rank - previous);
          if (quiz != null)
          {
            string title = quiz.Title;

            // Icon path is the media directory, the quiz's media folder and its icon name joined
            // without separators.
            _image = CellDisplayParts.Icon(area, Utilities.DirectoryQuizMedia + quiz.Media + quiz.Icon);
            Container.Children.Add(_image);

            callGrid = "Quiz";
            action = "SetQuiz";
            actionValue = quiz.Id;

            _text = CellDisplayParts.Text(area, title, 0.5);
            _text.VerticalAlignment = VerticalAlignment.Bottom;
            _text.Foreground = GazeThemes.Theme.CellTypeTextMask;
            _mask = CellDisplayParts.TextMask(area, _text);
            _mask.VerticalAlignment = VerticalAlignment.Bottom;
            Container.Children.Add(_mask);
            Container.Children.Add(_text);
          
          }
        }
        else noGaze = true;
        rank++;
      }
      catch (Exception e)
      {
        log.Error("init", e);
      }
    }
 
  }
}
