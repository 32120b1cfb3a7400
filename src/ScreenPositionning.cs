/*
 * Screen geometry helpers. ScreenArea is an integer rectangle with an inclusive point test, and
 * ScreenPositionning places square objects on the primary screen and reads the system cursor
 * position as a Point2D.
 */
#region Using directives
using log4net;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
#endregion

namespace GazeSpeaker
{
    /**
	 *  ScreenArea - Zones en écran
	 */
    public class ScreenArea
    {
        // proprietes et variables locales

        public int X { get; set; }
        public int Y { get; set; }
        public int W { get; set; }
        public int H { get; set; }

        // constructeur

        public ScreenArea(int x, int y, int w, int h)
        {
            X = x; Y = y; W = w; H = h;
        }

        // indique si un point est dans la zone

        public bool IsIn(Point2D P)
        {
            // Both edges are inclusive. For example, X = 10 with W = 5 accepts X from 10 to 14.
            return (P.X >= X & P.X <= (X + W - 1) & P.Y >= Y & P.Y <= (Y + H - 1));
        }

        // creation d'une copie de la zone

        public ScreenArea Copy()
        {
            return new ScreenArea(X, Y, W, H);
        }
    }

    /**
	 *  ScreenPositioning - Fonctions de placement dans l'écran
	 */
    public class ScreenPositionning
    {
        // variables locales

        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // procedures diverses

        public static Thickness CenterObject(double w)
        {
            // Centres a w by w square: both axes use w, and the values are truncated to int before
            // halving. On 1920 by 1080 with w = 101 this gives x = 909 and y = 489.
            int x = ((int)SystemParameters.PrimaryScreenWidth - (int)w) / 2;
            int y = ((int)SystemParameters.PrimaryScreenHeight - (int)w) / 2;
            return new Thickness(x, y, 0, 0);
        }

        public static Thickness PositionObject(double x, double y, double w)
        {
            // Top-left margin that centres a square of width w on (x, y). The half width uses
            // integer division, so w = 51 gives 25.
            double xMrg = x - (int)w / 2;
            double yMrg = y - (int)w / 2;
            return new Thickness(xMrg, yMrg, 0, 0);
        }

        public static Point2D MousePosition()
        {
            // Reads the WinForms cursor position in screen pixels.
            return new Point2D() { X = Cursor.Position.X, Y = Cursor.Position.Y };
        }
    }
}
