using System;

namespace LorneTix.Passenger.Controls.TabView
{
    /// <summary>
    /// Event data for PositionChanging; setting Canceled keeps the current tab.
    /// </summary>
    public class PositionChangingEventArgs : EventArgs
    {
        public int OldPosition { get; set; }

        public int NewPosition { get; set; }

        public bool Canceled { get; set; }
    }
}
