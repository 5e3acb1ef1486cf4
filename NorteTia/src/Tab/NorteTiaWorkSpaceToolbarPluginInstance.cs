/*
 * Defines a Smart Client workspace tab whose caption comes from SetTitle, which Init then copies
 * into Title. SetTitle must run before Init, or Title is set to null. When the tab is activated,
 * its stored title is compared with the realtime and history tab names, and subscribers to
 * TabClickNotify receive the matching CurrentTab value. Any other title raises nothing.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.ConfigurationItems;
using System.Windows.Forms.DataVisualization.Charting;

namespace NorteTia.Tab
{
    /// <summary>
    /// 人数统计工作区
    /// </summary>
    public class NorteTiaWorkSpaceToolbarPluginInstance : VideoOS.Platform.Client.WorkSpaceToolbarPluginInstance
    {
        #region 事件
        //定义委托
        public delegate void TabChangedAlarmEvent(CurrentTab enumCurTab);
        public event TabChangedAlarmEvent TabClickNotify;
        private void OnAlarm(CurrentTab enumCurTab)
        {
            // Skips raising the event when no handler is attached.
            if (TabClickNotify != null)
                TabClickNotify(enumCurTab);
        }
        #endregion
        #region 变量
        /// <summary>
        /// Work Space Identifier
        /// </summary>
        private string _title;
        /// <summary>
        /// 当前item
        /// </summary>
        private Item _window;
        /// <summary>
        /// Value passed to TabClickNotify handlers to say which tab became active.
        /// </summary>
        public enum CurrentTab:Byte
        {
            Realtime = 0,
            History = 1
        }
        #endregion

        #region 构造函数
        public void SetTitle(string title)
        {
            _title = title;
        }

        public override void Init(Item window)
        {
            _window = window;
            Title = _title;
        }
        #endregion

        #region 函数
        /// <summary>
        /// 切换
        /// </summary>
        public override void Activate()
        {
            // Plain string equality, so the title must match the definition exactly, case
            // included.
            if (_title == NorteTiaDefinition.g_szRealtimeTabName)
            {
                OnAlarm(CurrentTab.Realtime);
            }
            else if (_title == NorteTiaDefinition.g_szHistoryTabName)
            {
                OnAlarm(CurrentTab.History);
            }
        }

        public override void Close()
        {
        }



        #endregion

    }
}
