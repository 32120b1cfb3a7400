namespace GazeSpeaker
{
    /// <summary>
    /// Standard key (space, punctuation, new line...): the label over the key image, with its
    /// keyboard shortcut in the corner. Its text goes to the writer as it is.
    /// </summary>
    public class CellControlStandardKey : CellControlKey
    {
        public CellControlStandardKey(System.Windows.Controls.Grid g, ScreenArea area, string text, string shortcut)
            : base(g, area, text, shortcut, GazeThemes.Theme.ImageKey, 1.5)
        {
        }
    }
}
