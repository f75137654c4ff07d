using System;

namespace LorneTix.Passenger.Controls.TabView
{
    /// <summary>
    /// Event data for PositionChanged: the tab shown before and the tab shown now.
    /// </summary>
    public class PositionChangedEventArgs : EventArgs
    {
        public int OldPosition { get; set; }

        public int NewPosition { get; set; }
    }
}
