namespace GazeSpeaker
{
    /// <summary>
    /// Word completion: shows the next suggestion for the word being typed and stores it as the
    /// cell text, so selecting the cell writes it. Each tip cell takes the next slot, so the map
    /// passes the same counter to all of them.
    /// </summary>
    public class CellControlTip : CellControlKey
    {
        public CellControlTip(System.Windows.Controls.Grid g, ScreenArea area, ref string text, ref int tip, string shortcut, int count)
            : base(g, area, GridWriter.FindTip(tip, count), shortcut, GazeThemes.Theme.ImageKeyTip, 1.2)
        {
            text = GridWriter.FindTip(tip, count);
            tip++;
        }
    }
}
