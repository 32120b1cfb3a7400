/*
 * Builds one quiz answer cell: a coloured border chosen by answer number, an optional answer image
 * and the answer text from GridQuiz. In result mode after a wrong reply, or in edit mode, an empty
 * answer shows its number under a text mask. In result mode a round yes or no icon marks the
 * correct answer and, after a wrong reply, the chosen one.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using log4net;

namespace GazeSpeaker
{
  public class CellControlQuizAnswer : CellControl
  {

    private Border _border;
    private TextBlock _text;
    private TextBlock _mask;
    private ScreenArea _area;
    private ScreenArea _iconArea;
    private Image _image;
    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  
    #region Constructors and destructors

    /// <summary>
    /// answerNumber is the caller's running answer number. It picks the colour (1..3, with anything
    /// else using the fourth) and is incremented at the end for the next cell, but an exception skips
    /// the increment. cellText and actionValue are passed back, and actionValue is answerNumber as
    /// text.
    /// </summary>
    public CellControlQuizAnswer(System.Windows.Controls.Grid g, ScreenArea area, ref string cellText, ref string actionValue, ref int answerNumber, bool editMode)
      : base(g, area)
    {
      try
      {
        _area = area;

        Brush b;
        switch (answerNumber)
        {
          case 1: b = GazeThemes.Theme.CellQuizAnswer1; break;
          case 2: b = GazeThemes.Theme.CellQuizAnswer2; break;
          case 3: b = GazeThemes.Theme.CellQuizAnswer3; break;
          default: b = GazeThemes.Theme.CellQuizAnswer4; break;
        }
        _border = CellDisplayParts.Border(area, b);
        Container.Children.Add(_border);

        // An empty image name adds no picture; otherwise the name is appended to the quiz media
        // directory.
        string image = GridQuiz.GetAnswerImage(answerNumber);
        if (image != "")
        {
          _image = CellDisplayParts.Icon(area, Utilities.DirectoryQuizMedia + image);
          Container.Children.Add(_image);
        }

        string txt = GridQuiz.GetAnswer(answerNumber);
        bool mask = false;
        // The number replaces empty text only after a wrong reply in result mode or in edit mode;
        // while the question is open, or after a correct reply, an empty answer leaves the cell
        // without text.
        if ((GridQuiz.GetResultMode() && !GridQuiz.IsCorrectAnswer())  |  editMode)
        {
          if (txt.Length < 1)
          {
            txt = answerNumber.ToString();
            mask = true;
          }
        }

        _text = CellDisplayParts.Text(area, txt ,1);
        _text.Foreground = GazeThemes.Theme.CellTitle;
        _text.VerticalAlignment = VerticalAlignment.Center;
        // cellText gets the text exactly as the TextBlock holds it, which is empty when no text is
        // shown.
        cellText = _text.Text;

        if (_text.Text.Length>0)
        {
          if (mask)
          {
            _mask = CellDisplayParts.TextMask(area, _text);
            Container.Children.Add(_mask);
          }
          Container.Children.Add(_text);
        }


        actionValue = answerNumber.ToString();

        // Icon area is a square one tenth of the cell width, offset one tenth in from the top-left
        // corner; e.g. a 300x200 cell gives X+30, Y+20 and size 30, which AnswerIcon then
        // multiplies by its ratio.
        if (GridQuiz.GetResultMode())
        {
          _iconArea = _area.Copy();
          _iconArea.X += _area.W / 10;
          _iconArea.Y += _area.H / 10;
          _iconArea.W = _area.W / 10;
          _iconArea.H = _iconArea.W;
          // After a correct reply only the correct answer gets a yes icon at three times size;
          // after a wrong one the chosen answer gets a no icon at three times size and the correct
          // one a yes icon at twice size.
          if (GridQuiz.IsCorrectAnswer())
          {
            if (GridQuiz.GetCorrectAnswer() == answerNumber)
              Container.Children.Add(AnswerIcon(true, _iconArea, 3));
          }
          else
          {
            if (GridQuiz.GetMyAnswer() == answerNumber) Container.Children.Add(AnswerIcon(false, _iconArea,3));
            else if (GridQuiz.GetCorrectAnswer() == answerNumber) Container.Children.Add(AnswerIcon(true, _iconArea,2));
          }
        }


        answerNumber++;


      }
      catch (Exception e)
      {
        log.Error(e);
      }
    }


    /// <summary>
    /// Builds a yes or no image sized ratio times the given area, anchored top-left, and clips it
    /// to a circle with an opacity mask; e.g. ratio 3 on a 30x30 area gives 90x90 with a corner
    /// radius of 45. Returns null after logging if building fails.
    /// </summary>
    private Image AnswerIcon(bool ok, ScreenArea area, int ratio)
    {
      try
      {
        Image image; ;

        ScreenArea area2 = area.Copy();
        area2.H = ratio*area.H;
        area2.W = ratio*area.W;
        if (ok)
          image = CellDisplayParts.Frame(area2, GazeThemes.Theme.ImageYes);
        else
          image = CellDisplayParts.Frame(area2, GazeThemes.Theme.ImageNo);

        image.VerticalAlignment = VerticalAlignment.Top;
        image.HorizontalAlignment = HorizontalAlignment.Left;

        // The circle's height also uses the width, so the mask stays round when area2 is not
        // square; only the black fill's opacity is used by the mask.
        Border circle = new Border();
        circle.CornerRadius = new CornerRadius(area2.W * 0.5);
        circle.Background = Brushes.Black;
        circle.Width = area2.W;
        circle.Height = area2.W;

        VisualBrush b = new VisualBrush();
        b.Visual = circle;

        image.OpacityMask = b;
        return image;
      }
      catch (Exception e)
      {
        log.Error("answer icon", e);
        return null;
      }
    }


    #endregion
  }
}
