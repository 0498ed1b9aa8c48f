/*
 * Remembers where a window was when it closed and puts the next window it is attached to at that
 * spot. Nothing is moved until one close has been recorded.
 */
using System.Windows;

namespace zalrator.SuperDimension.ViewModels
{
    /// <summary>
    /// WindowLocation
    /// </summary>
    public class WindowLocation
    {
        private bool Enable { get; set; }
        private double Top { get; set; }
        private double Left { get; set; }

        private void Move(Window window)
        {
            // Enable stays false until Remember runs, so the first opening keeps the window's own
            // startup position.
            if (!Enable)
                return;

            window.Top = Top;
            window.Left = Left;
        }

        private void Remember(Window window)
        {
            Top = window.Top;
            Left = window.Left;
            Enable = true;
        }

        /// <summary>
        /// Record the location of the window
        /// </summary>
        public void Record(Window window)
        {
            // The handlers capture this instance, so one WindowLocation shared across windows
            // carries the position from one to the next.
            window.SourceInitialized += (s, e) =>
            {
                Move(window);
            };
            window.Closed += (s, e) =>
            {
                Remember(window);
            };
        }
    }
}
