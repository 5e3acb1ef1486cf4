/*
 * Declares an event handler signature whose arguments carry one DateTime value.
 */
using System;

namespace ValdeNix.Module.MainForm.Playback
{
    public delegate void TimeEventHandler(object sender, TimeEventArgs args);
    public class TimeEventArgs : EventArgs
    {
        public DateTime Time;
    }
}
