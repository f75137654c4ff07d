/*
 * Debounces typing: each TextChanged call restarts a one-shot timer, and Idled is raised on the
 * main thread only once WaitingMilliSeconds pass with no further call.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace LorneTix.Passenger.Models
{
    public class TypeAssistant
    {
        Timer waitingTimer;

        public int WaitingMilliSeconds { get; set; } = 500;
        public bool Enabled { get; set; } = true;

        public event EventHandler Idled;

        public TypeAssistant()
        {
            // Created with no due time, so it stays idle until TextChanged. Enabled is read when
            // the timer fires, not when typing happens.
            waitingTimer = new Timer(p =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Enabled)
                    {
                        Idled?.Invoke(this, EventArgs.Empty);
                    }
                });
            });
        }

        public void TextChanged()
        {
            // A period of -1 makes the timer fire once; calling again before it fires pushes the
            // deadline back.
            waitingTimer.Change(WaitingMilliSeconds, -1);
        }
    }
}
