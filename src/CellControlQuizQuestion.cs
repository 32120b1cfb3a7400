/*
 * Shows the current quiz question on a coloured border and, outside edit mode, speaks it. In
 * result mode it speaks whether the reply was right instead, and after a wrong reply it also
 * speaks the correct answer.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using log4net;

namespace GazeSpeaker
{
  public class CellControlQuizQuestion : CellControl
  {

    private Border _border;
    private TextBlock _text;
 
    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #region Constructors and destructors

    public CellControlQuizQuestion(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
      : base(g, area)
    {
      try
      {

        _border = CellDisplayParts.Border(area,GazeThemes.Theme.CellQuizQuestion);
        Container.Children.Add(_border);

        _text = CellDisplayParts.Text(area, GridQuiz.GetQuestion(), 2);
        _text.VerticalAlignment = VerticalAlignment.Center;
        Container.Children.Add(_text);

        if (!editMode)
        {
          if (!GridQuiz.GetResultMode())
            GazeSpeech.Speak(_text.Text, true);
          else
          {
            if (GridQuiz.IsCorrectAnswer())
              GazeSpeech.Speak(Localization.Strings.QuizGoodAnswer, true);
            else
            {
              GazeSpeech.Speak(Localization.Strings.QuizBadAnswer, true);
              GazeSpeech.Speak(Localization.Strings.QuizTheAnswer, true);
              string ans = GridQuiz.GetAnswer(GridQuiz.GetCorrectAnswer());
              // When the correct answer has no text, its number is spoken instead, matching the
              // number an empty answer cell shows after a wrong reply.
              if (ans == null || ans.Length < 1) ans = GridQuiz.GetCorrectAnswer().ToString();
              GazeSpeech.Speak(ans, true);
            }
          }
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
