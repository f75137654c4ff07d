namespace LorneTix.Passenger.Controls.TabView
{ 
    /// <summary>
    /// Represents a method that will handle the PositionChanged event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event data.</param>
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
    /// <summary>
    /// Represents a method that will handle the PositionChanging event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event data.</param>
    public delegate void PositionChangingEventHandler(object sender, PositionChangingEventArgs e);
}
