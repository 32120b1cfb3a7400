using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Shows the text written so far. The map is rebuilt after every writing, so the text is read
    /// once; the box scrolls to its end to keep the last line in view.
    /// </summary>
    public class CellControlWriterViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Border _border;
        private TextBox _text;

        public CellControlWriterViewer(System.Windows.Controls.Grid g, ScreenArea area)
            : base(g, area)
        {
            try
            {
                _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeWriter);
                Container.Children.Add(_border);

                // The font follows the writer size setting, as in the mail and note viewers.
                double ratio = GazeSettings.Global.WriterRatio / GazeSettings.Global.TextRatio;
                _text = CellDisplayParts.TextBox(area, GridWriter.TextWriter(), 0.4 * ratio);
                _text.IsReadOnly = true;
                _text.Focusable = false;
                _text.VerticalAlignment = VerticalAlignment.Top;
                _text.TextAlignment = TextAlignment.Left;
                _text.FlowDirection = GazeLanguages.CurrentFlow();
                _text.Padding = new Thickness(area.W * 0.02, area.H * 0.02, area.W * 0.02, area.H * 0.02);
                _text.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Scrolling needs the layout, so it waits until the box is loaded.
                _text.Loaded += new RoutedEventHandler(TextLoaded);
                Container.Children.Add(_text);
            }
            catch (Exception e) { log.Error(e); }
        }

        void TextLoaded(object sender, RoutedEventArgs e)
        {
            try { _text.ScrollToEnd(); }
            catch (Exception ex) { log.Error("text loaded", ex); }
        }
    }
}
