namespace GazeSpeaker
{
    /// <summary>
    /// Shows the letters of the word being typed and stores them as the cell text, so selecting
    /// the cell writes them as a word.
    /// </summary>
    public class CellControlPattern : CellControlKey
    {
        public CellControlPattern(System.Windows.Controls.Grid g, ScreenArea area, ref string text, string shortcut)
            : base(g, area, GridWriter.GetPattern(), shortcut, GazeThemes.Theme.ImageKeyPattern, 1.2)
        {
            text = GridWriter.GetPattern();
        }
    }
}
