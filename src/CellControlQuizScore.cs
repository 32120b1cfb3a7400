/*
 * Shows quiz progress: while a question is open, its 1-based number in large text on a coloured
 * border; in result mode, a yes or no image for the last reply with the score from GridQuiz under
 * a text mask at the bottom.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
  public class CellControlQuizScore : CellControl
  {

    private Border _border;
    private TextBlock _text;
    private TextBlock _questionNumber;
    private TextBlock _mask;
    private Image _frame;
    private ScreenArea _area;

    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
   
    #region Constructors and destructors

    public CellControlQuizScore(System.Windows.Controls.Grid g, ScreenArea area)
      : base(g, area)
    {
      try
      {
        _area = area;

        if (GridQuiz.GetResultMode())
        {
          if (GridQuiz.IsCorrectAnswer())
            _frame = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageYes);
          else
            _frame = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageNo);
          Container.Children.Add(_frame);

          _text = CellDisplayParts.Text(area, GridQuiz.GetScore(), 1);
          _text.Foreground = GazeThemes.Theme.CellTitle;
          _text.VerticalAlignment = VerticalAlignment.Bottom;
          _mask = CellDisplayParts.TextMask(area, _text);
          Container.Children.Add(_mask);
          Container.Children.Add(_text);
        }
        else
        {
          _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellQuizScore);
          Container.Children.Add(_border);

          // The question index is zero-based, so index 0 shows as 1; the size factor 5 makes the
          // number the largest text among these cells.
          _questionNumber = CellDisplayParts.Text(area, (GridQuiz.GetQuestionIndex() + 1).ToString(), 5);
          _questionNumber.Foreground = GazeThemes.Theme.CellTitle;
          _questionNumber.VerticalAlignment = VerticalAlignment.Center;
          Container.Children.Add(_questionNumber);
        } 


      }
      catch (Exception e)
      {
        log.Error(e);
      }
    }

    #endregion
  }

}
