using System; 
using System.Collections.Generic; 
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging; 
using VideoOS.Platform.Client; 
using VideoOS.Platform.Background;
using VideoOS.Platform.Admin; 
namespace ValdeNix.Tab
{
    /// <summary>
    /// 状态栏插件实例
    /// </summary>
    public class DorderixBodyCameraToolbarPluginInstance : WorkSpaceToolbarPluginInstance
    {
        /// <summary>
        /// 当前标签定义
        /// </summary>
        public enum CurrentTab : byte
        { 
            /// <summary>
            /// 预览标签
            /// </summary>
            Preview = 0,//预览

            /// <summary>
            /// 回放标签
            /// </summary>
            Playback,//回放
        };

        /// <summary>
        /// 标签切换委托
        /// </summary>
        /// <param name="enumCurTab">The enum cur tab.</param>
        public delegate void TabChangedAlarmEvent(CurrentTab enumCurTab);

        /// <summary>
        /// Raised from Activate with the tab that became active. ValdeNixDefinition.Init subscribes
        /// the view's handler in the Smart Client.
        /// </summary>
        public event TabChangedAlarmEvent TabClickNotify;

        /// <summary>
        /// The _title
        /// </summary>
        private string _title;

        /// <summary>
        /// 激活标签
        /// </summary>
        /// <param name="enumCurTab">当前标签</param>
        private void OnAlarm(CurrentTab enumCurTab)
        {
            // With no subscriber, activation does nothing.
            if (TabClickNotify != null)
            {
                TabClickNotify(enumCurTab);
            }
        }

        /// <summary>
        /// 窗口
        /// </summary>
        /// <value>The window.</value>
        private VideoOS.Platform.Item _window;

        /// <summary>
        /// 初始化状态栏
        /// </summary>
        /// <param name="window">窗口</param>
        public override void Init(Item window)
        {
            _window = window;
            // _title comes only from SetTitle, which GenerateWorkSpaceToolbarPluginInstance calls
            // before handing the instance out.
            Title = _title;

        }


        /// <summary>
        /// 激活预览或回放窗口
        /// </summary>
        public override void Activate()
        {
            // Exact string match against the padded tab names. A title that matches neither raises
            // no event.
            if (_title == ValdeNixDefinition.g_szPreviewTabName)
            {
                //激活预览
                OnAlarm(CurrentTab.Preview);
            }
            else if(_title == ValdeNixDefinition.g_szPlaybackTabName)
            {
                //激活回放
                OnAlarm(CurrentTab.Playback);
            }
        }

        public override void Close()
        {
        }


        /// <summary>
        /// 窗口标签设置
        /// </summary>
        /// <param name="title">标签名称</param>
        public void SetTitle(string title)
        {
            _title = title;
        }
    }

    /// <summary>
    /// 状态栏插件
    /// </summary>
    public class DorderixBodyCameraToolbarPlugin : WorkSpaceToolbarPlugin
    {
        /// <summary>
        /// The _title
        /// </summary>
        private string _title;

        /// <summary>
        /// The title is both the tab label and the key Activate uses to pick Preview or Playback.
        /// </summary>
        public DorderixBodyCameraToolbarPlugin(string title)
        {
            _title = title;
        }

        /// <summary>
        /// 插件ID
        /// </summary>
        /// <value>The identifier.</value>
        public override Guid Id
        {
            get { return PluginId; }
        }

        /// <summary>
        /// 插件名称
        /// </summary>
        /// <value>The name.</value>
        public override string Name
        {
            get { return "Set view item background name sample work space toolbar plugin"; }
        }

        /// <summary>
        /// 初始化插件
        /// </summary>
        public override void Init()
        {
            // Restricts this toolbar to the ValdeNix workspace in its normal state.
            WorkSpaceToolbarPlaceDefinition.WorkSpaceIds = new List<Guid> { ValdeNixDefinition.ValdeNixWorkSpacePluginId };
            WorkSpaceToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal };
        }

        /// <summary>
        /// 关闭插件
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// One instance per toolbar plugin, created with the plugin. Every Generate call returns
        /// this same object, so handlers attached through the getter below stay attached.
        /// </summary>
        private DorderixBodyCameraToolbarPluginInstance _toolbarPluginInstance = new DorderixBodyCameraToolbarPluginInstance();

        /// <summary>
        /// 实例状态栏
        /// </summary>
        /// <returns>状态栏实例</returns>
        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            // Re-applied on every call. The title passed to the constructor never changes.
            _toolbarPluginInstance.SetTitle(_title);
            return _toolbarPluginInstance;
        }

        ///<summary>
        /// 获取状态栏实例
        /// </summary>
        public DorderixBodyCameraToolbarPluginInstance GetDorderixBodyCameraToolbarPluginInstance()
        {
            return _toolbarPluginInstance;
        }

        private bool _toolBarSelected = false;

        private static readonly Guid PluginId = new Guid("EC586601-251C-5544-0F75-65A993113A17");

    }
}
