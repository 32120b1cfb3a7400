using System;
using System.Linq;

namespace GazeSpeaker
{
    /// <summary>
    /// Объект 2д-точки
    /// </summary>
    public struct Point2D
    {
        /// <summary>
        /// Ось X
        /// </summary>
        public double X;
        /// <summary>
        /// Ось Y
        /// </summary>
        public double Y;

        /// <summary>
        /// Объект 2д-точки
        /// </summary>
        /// <param name="x">Ось X</param>
        /// <param name="y">Ось Y</param>
        public Point2D(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Math operation
        /// </summary>
        /// <param name="P1">Point 1</param>
        /// <param name="P2">Point 2</param>
        /// <returns>Point 3</returns>
        public static Point2D operator +(Point2D P1, Point2D P2)
        {
            Point2D P3 = new Point2D();
            P3.X = P1.X + P2.X;
            P3.Y = P1.Y + P2.Y;
            return P3;
        }
        /// <summary>
        /// Math operation
        /// </summary>
        /// <param name="P1">Point 1</param>
        /// <param name="P2">Point 2</param>
        /// <returns>Point 3</returns>
        public static Point2D operator *(Point2D P1, Point2D P2)
        {
            Point2D P3 = new Point2D();
            // Multiplies component by component, not a dot product: (2,3)*(4,5) is (8,15).
            P3.X = P1.X * P2.X;
            P3.Y = P1.Y * P2.Y;
            return P3;
        }

        /// <summary>
        /// Math operation
        /// </summary>
        /// <param name="P1">Point 1</param>
        /// <param name="P2">Point 2</param>
        /// <returns>Point 3</returns>
        public static Point2D operator -(Point2D P1, Point2D P2)
        {
            Point2D P3 = new Point2D();
            P3.X = P1.X - P2.X;
            P3.Y = P1.Y - P2.Y;
            return P3;
        }

        /// <summary>
        /// Math operation
        /// </summary>
        /// <param name="P1">Point 1</param>
        /// <param name="k">Double</param>
        /// <returns>Point 2</returns>
        public static Point2D operator *(Point2D P1, double k)
        {
            Point2D P3 = new Point2D();
            P3.X = P1.X * k;
            P3.Y = P1.Y * k;
            return P3;
        }

        /// <summary>
        /// Math operation
        /// </summary>
        /// <param name="k">Double</param>
        /// <param name="P1">Point 1</param>
        /// <returns>Point 2</returns>
        public static Point2D operator *(double k, Point2D P1)
        {
            Point2D P3 = new Point2D();
            P3.X = P1.X * k;
            P3.Y = P1.Y * k;
            return P3;
        }


        /// <summary>
        /// Math operation
        /// </summary>
        /// <param name="P1">Point 1</param>
        /// <param name="k">Double</param>
        /// <returns>Point 2</returns>
        public static Point2D operator /(Point2D P1, double k)
        {
            Point2D P3 = new Point2D();
            // Dividing by zero returns P1 unchanged instead of infinity or NaN. (6,4)/0 is (6,4),
            // while (6,4)/2 is (3,2).
            if (k == 0)
                return P1;

            P3.X = P1.X / k;
            P3.Y = P1.Y / k;
            return P3;
        }

        /// <summary>
        /// Get diagonal distance between points
        /// </summary>
        /// <param name="P1">Point 1</param>
        /// <param name="P2">Point 2</param>
        /// <returns></returns>
        public static double Distance(Point2D P1, Point2D P2)
        {
            // Chebyshev distance: the larger of the two axis differences, not the straight-line
            // length. (0,0) to (3,4) gives 4, not 5.
            return Math.Max(Math.Abs(P1.X - P2.X), Math.Abs(P1.Y - P2.Y));
        }

        /// <summary>
        /// Проверка на пустоту
        /// </summary>
        /// <returns></returns>
        public bool IsNull()
        {
            // Each axis is rounded first, so values within half a unit of zero count as empty.
            // Math.Round defaults to round-half-to-even, so (0.5, -0.5) is empty while (1.5, 0) is
            // not.
            return Math.Round(X) == 0 && Math.Round(Y) == 0;
        }

        /// <summary>
        /// Проверка точки на диапазон экрана
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Both axes must be strictly above 1. (1, 500), (0, 0) and any point with a negative
            // coordinate fail.
            return (X > 1) && (Y > 1);
        }

        /// <summary>
        /// Метод для получения копии точки без ссылки
        /// </summary>
        /// <returns>Clone</returns>
        public Point2D Copy()
        {
            // Point2D is a struct, so plain assignment already copies both fields, and this
            // returns the same result.
            Point2D P3 = new Point2D();
            P3.X = X;
            P3.Y = Y;
            return P3;
        }

        /// <summary>
        /// Log4Net
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
