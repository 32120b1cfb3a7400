/*
 * Shows the next-arrow image in a quiz cell only while GridQuiz is in result mode, so the cell is
 * blank while a question is open; edit mode shows a labelled placeholder.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using log4net;

namespace GazeSpeaker
{

  public class CellControlQuizNext : CellControl
  {

    private TextBlock _text;
    private Image _frame;
    private ScreenArea _area;

    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    public CellControlQuizNext(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
      : base(g, area)
    {
      try
      {

        if (editMode)
        {
          Label label = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeQuizNext);
          Container.Children.Add(label);
          return;
        }

        // Outside result mode the constructor returns before _area or the image is set.
        if (!GridQuiz.GetResultMode()) return;

        _area = area;
        _text = CellDisplayParts.Text(area, Localization.Strings.ActionMailSend,1);
        _text.VerticalAlignment = VerticalAlignment.Center;
        _frame = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageNext);

        Container.Children.Add(_frame);
      }
      catch (Exception e)
      {
        log.Error(e);
      }


    }
  }

}
