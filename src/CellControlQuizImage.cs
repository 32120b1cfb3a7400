/*
 * Shows the current quiz question's image from the quiz media directory, or leaves the cell empty
 * when GridQuiz gives an empty name; edit mode shows a labelled placeholder instead.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
  public class CellControlQuizImage: CellControl
  {

    private Image _image;
    private ScreenArea _area;

    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public CellControlQuizImage(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
      : base(g, area)
    {
      try
      {
        _area = area;

        if (editMode)
        {
          Label label = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeQuizImage);
          Container.Children.Add(label);
          return;
        }

        string image = GridQuiz.GetImage();
        if (image != "")
        {
          _image = CellDisplayParts.Icon(area,Utilities.DirectoryQuizMedia + image);
          Container.Children.Add(_image);
        }


      }
      catch (Exception e)
      {
        log.Error(e);
      }

    }
  }
}
