using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace FenvoRo.Tab
{
    /// <summary>
    /// Sample class to show background toolbar control in Smart Client.
    /// </summary>
    public class FenvoRoWorkSpaceToolbarPluginInstance : WorkSpaceToolbarPluginInstance
    {
        #region Declaration
        /// <summary>
        /// Fired from Activate so listeners can switch between the real-time and history views.
        /// </summary>
        public delegate void TabChangedAlarmEvent(CurrentTab enumCurTab);
        public event TabChangedAlarmEvent TabClickNotify;

        private string _toolBarName;
        private Item _window;

        public enum CurrentTab : byte
        {
            Realtime = 0,
            History = 1
        }

        private void OnAlarm(CurrentTab enumCurTab)
        {
            if (TabClickNotify != null) TabClickNotify(enumCurTab);
        }
        #endregion
        /// <summary>
        /// Initializes a new instance of the FenvoRoWorkSpaceToolbarPluginInstance class.
        /// </summary>
        public FenvoRoWorkSpaceToolbarPluginInstance()
        {
        }

        /// <summary>
        /// Called when smart client is initialized and background toolbar control is initialized
        /// </summary>
        /// <param name="window">The Item unique id for window (format is Kind_Window_X)</param>
        public override void Init(Item window)
        {
            this._window = window;
            // Title comes from SetTitle, so SetTitle must run before Init or the tab shows no
            // title.
            Title = _toolBarName;
        }

        /// <summary>
        /// Called when background control will be shown.
        /// </summary>
        public override void Activate()
        {
            // The tab is identified by its title string; a title matching neither constant raises
            // no event.
            if (_toolBarName == FenvoRoDefinition.g_szFaceAlarmTabName)
            {
                OnAlarm(CurrentTab.Realtime);
            }
            else if (_toolBarName == FenvoRoDefinition.g_szSearchTabName)
            {
                OnAlarm(CurrentTab.History);
            }
        }

        /// <summary>
        /// Called when Smart Client is closing.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Set tab title by string
        /// </summary>
        /// <param name="title">Tab title</param>
        public void SetTitle(string title)
        {
            // Only stores the name; the visible Title changes at the next Init.
            _toolBarName = title;
        }

    }
}
