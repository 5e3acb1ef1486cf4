/*
 * Declares two private helper types nested in the alarm list control: a holder for the unfiltered
 * alarm and event line lists, and a byte-backed enum that tells group nodes from camera nodes.
 */
namespace EvroVel.Module
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using VideoOS.Platform;
    using VideoOS.Platform.Client;
    using VideoOS.Platform.Proxy.Alarm;

    public partial class AlarmListDisplayViewItemControl : ViewItemUserControl
    {
        #region "Private Functins"
        private class Alarms_Events_List
        {
            public List<AlarmLine> alarmsListBeforeFilter = new List<AlarmLine>();
            public List<EventLine> eventsListBeforeFilter = new List<EventLine>();
        }
        private enum NodeType : byte
        {
            Group,
            Camera
        }
        #endregion
    }
}
