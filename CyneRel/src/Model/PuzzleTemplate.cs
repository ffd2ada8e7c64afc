/*
 * Precomputes the layouts that split a w by h area among 2, 3 or 4 cells, giving each layout
 * ("mode") a left, top, width, height and center per cell. The constructor fills four double
 * tables and one Point table, each indexed [mode, cell]. The number of modes equals the cell
 * count, and in each mode the cells tile the whole area without overlap. The getters take
 * (nodeIndex, modeIndex), the opposite order to the tables, and return -1, or (0,0) for the
 * center, when the mode is out of range.
 */
using System.Windows;

namespace CyneRel.Model
{
    public class PuzzleTemplate
    {
        private double[,] toLeft;
        private double[,] toTop;
        private double[,] width;
        private double[,] height;

        /// <summary>
        /// Each center equals left + width / 2, top + height / 2 of the same cell; for w = 480 and
        /// h = 600, cell 1 of the three-cell mode 3 is (240, 300).
        /// </summary>
        private Point[,] center;

        /// <summary>
        /// Only modeIndex is range-checked, so nodeIndex must be below the template's cell count or
        /// the array access throws.
        /// </summary>
        public double GetWidth(int nodeIndex, int modeIndex)
        {
            if (modeIndex > -1 && modeIndex < width.GetLength(0))
            {
                return width[modeIndex, nodeIndex];
            }
            return -1;
        }
        public double GetHeight(int nodeIndex, int modeIndex)
        {
            if (modeIndex > -1 && modeIndex < height.GetLength(0))
            {
                return height[modeIndex, nodeIndex];
            }
            return -1;
        }
        public double GetTop(int nodeIndex, int modeIndex)
        {
            if (modeIndex > -1 && modeIndex < toTop.GetLength(0))
            {
                return toTop[modeIndex, nodeIndex];
            }
            return -1;
        }
        public double GetLeft(int nodeIndex, int modeIndex)
        {
            if (modeIndex > -1 && modeIndex < toLeft.GetLength(0))
            {
                return toLeft[modeIndex, nodeIndex];
            }
            return -1;
        }
        /// <summary>
        /// Checks the mode against toLeft's length, which equals center's because every table is
        /// built with the same size.
        /// </summary>
        public Point GetCenter(int nodeIndex, int modeIndex)
        {
            if (modeIndex > -1 && modeIndex < toLeft.GetLength(0))
            {
                return center[modeIndex, nodeIndex];
            }
            return new Point(0,0);
        }

        /// <summary>
        /// The table size follows number; any number other than 2, 3 or 4 leaves size 0, so no mode
        /// is valid and every getter returns its fallback.
        /// </summary>
        public PuzzleTemplate(int number, double w, double h)
        {
            int size = 0;
            if (number == 2)
            {
                size = 2;
            }
            else if (number == 3)
            {
                size = 3;
            }
            else if (number == 4)
            {
                size = 4;
            }
            toLeft = new double[size, number];
            toTop = new double[size, number];
            width = new double[size, number];
            height = new double[size, number];

            center = new Point[size, number];

            // Two cells: mode 1 stacks two full-width halves, and mode 2 sets two full-height
            // halves side by side.
            if (number == 2)
            {

                //mode 1
                width[0, 0] = w;
                // With w = 480 and h = 800, this cell is 480 by 400 at (0, 0) and the next starts
                // at top 400, with centers (240, 200) and (240, 600).
                height[0, 0] = h / 2;
                toTop[0, 0] = 0;
                toLeft[0, 0] = 0;

                center[0, 0] = new Point(w / 2, h / 4);

                width[0, 1] = w;
                height[0, 1] = h / 2;
                toTop[0, 1] = h / 2;
                toLeft[0, 1] = 0;

                center[0, 1] = new Point(w / 2, h * 3 / 4);

                //mode 2
                width[1, 0] = w / 2;
                height[1, 0] = h;
                toTop[1, 0] = 0;
                toLeft[1, 0] = 0;

                center[1, 0] = new Point(w / 4, h / 2);

                width[1, 1] = w / 2;
                height[1, 1] = h;
                toTop[1, 1] = 0;
                toLeft[1, 1] = w / 2;

                center[1, 1] = new Point(w * 3 / 4, h / 2);
            }
            else if (number == 3)
            {

                //mode 1
                width[0, 0] = w / 2;
                // Three cells: mode 1 has quarters on the left beside a full-height right half,
                // mode 2 has two top quarters over a full-width bottom half, and mode 3 has three
                // full-width strips of h / 3.
                height[0, 0] = h / 2;
                toTop[0, 0] = 0;
                toLeft[0, 0] = 0;

                center[0, 0] = new Point(w / 4, h / 4);

                // Node 1 is the tall right half, so node order runs top-left, right, bottom-left
                // rather than row by row.
                width[0, 1] = w / 2;
                height[0, 1] = h;
                toTop[0, 1] = 0;
                toLeft[0, 1] = w / 2;

                center[0, 1] = new Point(w * 3 / 4, h / 2);

                width[0, 2] = w / 2;
                height[0, 2] = h / 2;
                toTop[0, 2] = h / 2;
                toLeft[0, 2] = 0;

                center[0, 2] = new Point(w / 4, h * 3 / 4);

                //mode 2
                width[1, 0] = w / 2;
                height[1, 0] = h / 2;
                toTop[1, 0] = 0;
                toLeft[1, 0] = 0;

                center[1, 0] = new Point(w / 4, h / 4);

                width[1, 1] = w / 2;
                height[1, 1] = h / 2;
                toTop[1, 1] = 0;
                toLeft[1, 1] = w / 2;

                center[1, 1] = new Point(w * 3 / 4, h / 4);

                width[1, 2] = w;
                height[1, 2] = h / 2;
                toTop[1, 2] = h / 2;
                toLeft[1, 2] = 0;

                center[1, 2] = new Point(w / 2, h * 3 / 4);

                //mode 3
                width[2, 0] = w;
                // Strips share the height in thirds: for h = 600 the tops are 0, 200 and 400, and
                // the centers' y values are 100, 300 and 500.
                height[2, 0] = h / 3;
                toTop[2, 0] = 0;
                toLeft[2, 0] = 0;

                center[2, 0] = new Point(w / 2, h / 6);

                width[2, 1] = w;
                height[2, 1] = h / 3;
                toTop[2, 1] = h / 3;
                toLeft[2, 1] = 0;

                center[2, 1] = new Point(w / 2, h / 2);

                width[2, 2] = w;
                height[2, 2] = h / 3;
                toTop[2, 2] = h * 2 / 3;
                toLeft[2, 2] = 0;

                center[2, 2] = new Point(w / 2, h * 5 / 6);
            }
            else if (number == 4)
            {

                //mode 1
                width[0, 0] = w / 2;
                // Four cells: mode 1 is a 2 by 2 grid in row order, mode 2 has two columns split
                // unevenly, mode 3 has two rows split unevenly, and mode 4 has four full-width
                // strips of h / 4.
                height[0, 0] = h / 2;
                toTop[0, 0] = 0;
                toLeft[0, 0] = 0;

                center[0, 0] = new Point(w / 4, h / 4);

                width[0, 1] = w / 2;
                height[0, 1] = h / 2;
                toTop[0, 1] = 0;
                toLeft[0, 1] = w / 2;

                center[0, 1] = new Point(w * 3 / 4, h / 4);

                width[0, 2] = w / 2;
                height[0, 2] = h / 2;
                toTop[0, 2] = h / 2;
                toLeft[0, 2] = 0;

                center[0, 2] = new Point(w / 4, h * 3 / 4);

                width[0, 3] = w / 2;
                height[0, 3] = h / 2;
                toTop[0, 3] = h / 2;
                toLeft[0, 3] = w / 2;

                center[0, 3] = new Point(w * 3 / 4, h * 3 / 4);

                //mode 2
                width[1, 0] = w / 2;
                // The left column puts a 2h/3 cell over an h/3 cell and the right column the
                // reverse; with h = 600, node 0 spans 0–400 and node 2 spans 400–600 on the left,
                // while node 1 spans 0–200 and node 3 spans 200–600 on the right.
                height[1, 0] = h * 2 / 3;
                toTop[1, 0] = 0;
                toLeft[1, 0] = 0;

                center[1, 0] = new Point(w / 4, h / 3);

                width[1, 1] = w / 2;
                height[1, 1] = h / 3;
                toTop[1, 1] = 0;
                toLeft[1, 1] = w / 2;

                center[1, 1] = new Point(w * 3 / 4, h / 6);

                width[1, 2] = w / 2;
                height[1, 2] = h / 3;
                toTop[1, 2] = h * 2 / 3;
                toLeft[1, 2] = 0;

                center[1, 2] = new Point(w / 4, h * 5 / 6);

                width[1, 3] = w / 2;
                height[1, 3] = h * 2 / 3;
                toTop[1, 3] = h / 3;
                toLeft[1, 3] = w / 2;

                center[1, 3] = new Point(w * 3 / 4, h * 2 / 3);

                //mode 3
                width[2, 0] = w / 3;
                // Same idea across rows: the top row is w/3 then 2w/3 and the bottom row 2w/3 then
                // w/3, so with w = 480 node 3 starts at left 320 and its center x is 400.
                height[2, 0] = h / 2;
                toTop[2, 0] = 0;
                toLeft[2, 0] = 0;

                center[2, 0] = new Point(w / 6, h / 4);

                width[2, 1] = w * 2 / 3;
                height[2, 1] = h / 2;
                toTop[2, 1] = 0;
                toLeft[2, 1] = w / 3;

                center[2, 1] = new Point(w * 2 / 3, h / 4);

                width[2, 2] = w * 2 / 3;
                height[2, 2] = h / 2;
                toTop[2, 2] = h / 2;
                toLeft[2, 2] = 0;

                center[2, 2] = new Point(w / 3, h * 3 / 4);

                width[2, 3] = w / 3;
                height[2, 3] = h / 2;
                toTop[2, 3] = h / 2;
                toLeft[2, 3] = w * 2 / 3;

                center[2, 3] = new Point(w * 5 / 6, h * 3 / 4);


                //mode 4
                width[3, 0] = w;
                // Strips sit at tops 0, h/4, h/2 and 3h/4, each centered at an odd multiple of
                // h/8.
                height[3, 0] = h / 4;
                toTop[3, 0] = 0;
                toLeft[3, 0] = 0;

                center[3, 0] = new Point(w / 2, h / 8);

                width[3, 1] = w;
                height[3, 1] = h / 4;
                toTop[3, 1] = h / 4;
                toLeft[3, 1] = 0;

                center[3, 1] = new Point(w / 2, h * 3 / 8);

                width[3, 2] = w;
                height[3, 2] = h / 4;
                toTop[3, 2] = h / 2;
                toLeft[3, 2] = 0;

                center[3, 2] = new Point(w / 2, h * 5 / 8);

                width[3, 3] = w;
                height[3, 3] = h / 4;
                toTop[3, 3] = h * 3 / 4;
                toLeft[3, 3] = 0;

                center[3, 3] = new Point(w / 2, h * 7 / 8);
            }
        }
    }
}
