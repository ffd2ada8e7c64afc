using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneRel.UserControls
{
    /// <summary>
    /// Follows one drag along an axis from a start position, through the deltas of the hooked
    /// element (ManipulationHook); the tracker started last is the one that follows. The drag is
    /// canceled when its first move beyond the threshold goes more across the axis than along it,
    /// and completed once the finger has left (the deltas turn inertial).
    /// </summary>
    public class ManipulationTracker
    {
        private readonly Orientation orientation;
        private readonly double threshold;
        private Point start;
        private bool decided;

        internal static ManipulationTracker Active { get; private set; }

        public ManipulationTracker(Orientation orientation, double threshold)
        {
            this.orientation = orientation;
            this.threshold = threshold;
        }

        public bool Canceled { get; private set; }

        public bool Completed { get; private set; }

        /// <summary>
        /// The start position moved by the drag along the axis.
        /// </summary>
        public Point Position { get; private set; }

        public void StartTracking(Point start)
        {
            this.start = start;
            Position = start;
            Canceled = false;
            Completed = false;
            decided = false;
            Active = this;
        }

        internal void Track(ManipulationDeltaEventArgs e)
        {
            Point total = e.CumulativeManipulation.Translation;
            double along = orientation == Orientation.Horizontal ? total.X : total.Y;
            double across = orientation == Orientation.Horizontal ? total.Y : total.X;
            if (!decided && (Math.Abs(along) > threshold || Math.Abs(across) > threshold))
            {
                decided = true;
                Canceled = Math.Abs(across) > Math.Abs(along);
            }
            if (Canceled)
            {
                return;
            }
            Position = orientation == Orientation.Horizontal ? new Point(start.X + along, start.Y) : new Point(start.X, start.Y + along);
            if (e.IsInertial)
            {
                Completed = true;
            }
        }
    }
}
