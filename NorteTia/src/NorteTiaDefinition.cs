/*
 * Registers the people counting plugins with the host, but only when running in the Smart Client,
 * and connects them. Init builds one workspace plugin, one side panel and two toolbar plugins,
 * then adds them to the lists the host reads through the list properties. Condition changes from
 * the side panel, tab clicks from both toolbars, and alarm and chat notifications from
 * MilestoneDataInteraction all end up at the one display user control. Tab clicks also go to the
 * side panel. The side panel and workspace plugin are held in static fields, so every instance of
 * this class shares them, while each instance has its own toolbar plugins.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using NorteTia.Tab;
using NorteTia.Client;
using NorteTia.Data;

namespace NorteTia
{
    /// <summary>
    /// This class defines the people counting plugin
    /// </summary>
    public class NorteTiaDefinition : PluginDefinition
    {
        /// <summary>
        /// Titles of the two tabs; the toolbar instance compares its title with them to tell which tab was clicked.
        /// </summary>
        public static string g_szRealtimeTabName = "Realtime";
        public static string g_szHistoryTabName = "History";
        /// <summary>
        /// These are per instance and are created by the first Init on that instance.
        /// </summary>
        public NorteTiaWorkSpaceToolbarPlugin m_objRealtimeToolbar = null;
        public NorteTiaWorkSpaceToolbarPlugin m_objHistoryToolbar = null;
        /// <summary>
        /// These are static, so a later Init on any instance reuses the objects already built
        /// instead of creating new ones.
        /// </summary>
        public static NorteTiaSidePanelPlugin m_objConditionSidePanel = null;
        public static NorteTiaWorkSpacePlugin m_objNorteTia = null;

        #region Internal constants

        /// <summary>
        /// This is returned by Id; the other GUIDs identify the side panel, workspace and view item
        /// plugins that this definition hosts.
        /// </summary>
        internal static Guid NorteTiaPluginId = new Guid("5b3f6f0e-2c1d-4a8e-9f57-0d6c2a9e7b41");
        internal static Guid NorteTiaSidePanel = new Guid("8d0c4b52-61e3-4f0a-b7a9-3c5e1f2d9a60");
        internal static Guid NorteTiaWorkSpacePluginId = new Guid("c2a7e915-4b8d-4e36-a0f1-97b3d5c8e214");
        internal static Guid NorteTiaWorkSpaceViewItemPluginId = new Guid("f41d8e27-9a0b-4c5f-8e63-1b2a7d9c0e58");
        #endregion

        #region Public methods

        public override void Init()
        {
            // In any other environment nothing is created or registered, so every list property
            // returns an empty list.
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
            {
                // The null checks mean that a Close followed by Init registers the same objects
                // again instead of new ones.
                if (m_objRealtimeToolbar == null)
                {
                    m_objRealtimeToolbar = new NorteTiaWorkSpaceToolbarPlugin(g_szRealtimeTabName);
                }
                if (m_objHistoryToolbar == null)
                {
                    m_objHistoryToolbar = new NorteTiaWorkSpaceToolbarPlugin(g_szHistoryTabName);
                }
                if (m_objConditionSidePanel == null)
                {
                    m_objConditionSidePanel = new NorteTiaSidePanelPlugin();
                }
                if (m_objNorteTia == null)
                {
                    m_objNorteTia = new NorteTiaWorkSpacePlugin();
                }

                // Each plugin is added once per Init; Close empties these lists, so a Close then
                // Init cycle leaves one entry of each.
                _workSpacePlugins.Add(m_objNorteTia);
                _viewItemPlugin.Add(m_objNorteTia.GetDisplayPluginInstance());
                _sidePanelPlugins.Add(m_objConditionSidePanel);
                _workSpaceToolbarPlugins.Add(m_objRealtimeToolbar);
                _workSpaceToolbarPlugins.Add(m_objHistoryToolbar);

                // The display control is reached through the workspace plugin's display plugin and
                // its display manager, and it is the single target for every event wired below.
                var display = m_objNorteTia.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance();
                var sidePanel = m_objConditionSidePanel.GetSCWorkSpaceSidePanelUserControlInstance();
                sidePanel.ConditionsChangedNotify += display.fnHandleConditionsParamChangedAlarm;
                // Both toolbars feed the display and the side panel, so each of them learns about
                // a click on either tab.
                foreach (var toolbar in new[] { m_objRealtimeToolbar, m_objHistoryToolbar })
                {
                    toolbar.GetNorteTiaWorkSpaceToolbarPluginInstance().TabClickNotify += display.fnHandleTabChangedEvent;
                    toolbar.GetNorteTiaWorkSpaceToolbarPluginInstance().TabClickNotify += sidePanel.fnHandleTabChangedEvent;
                }
                // These events come from the MilestoneDataInteraction singleton and carry alarm
                // and chat data to the display.
                MilestoneDataInteraction.GetInstance().MilestoneAlarmNotify += display.fnHandleMilestoneAlarmCallBack;
                MilestoneDataInteraction.GetInstance().ChatNotify += display.fnHandleMilestoneChatCallBack;
            }
        }

        /// <summary>
        /// Only the registration lists are cleared; the plugin objects and their event wiring stay for a later Init.
        /// </summary>
        public override void Close()
        {
            _sidePanelPlugins.Clear();
            _viewItemPlugin.Clear();
            _workSpacePlugins.Clear();
            _workSpaceToolbarPlugins.Clear();
        }
        #endregion

        #region Public properties

        public override Guid Id
        {
            get { return NorteTiaPluginId; }
        }

        public override Guid SharedNodeId
        {
            get { return System.Guid.Empty; } // no default shared tree node
        }

        public override String Name
        {
            get { return "NorteTia"; }
        }

        public override String Manufacturer
        {
            get { return "VELDEDOR"; }
        }

        public override String VersionString
        {
            get { return "1.0.0.0"; }
        }

        public override System.Drawing.Image Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Returns null: the definition itself provides no user control, only the workspace, view
        /// item, side panel and toolbar plugins.
        /// </summary>
        public override UserControl GenerateUserControl()
        {
            return null;
        }

        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get { return _sidePanelPlugins; }
        }

        public override List<WorkSpacePlugin> WorkSpacePlugins
        {
            get { return _workSpacePlugins; }
        }

        public override List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins
        {
            get { return _workSpaceToolbarPlugins; }
        }
        #endregion

        #region Private fields

        /// <summary>
        /// The lists are created with the object and are never replaced, so the list properties
        /// never return null.
        /// </summary>
        private List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();
        private List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();
        private List<WorkSpacePlugin> _workSpacePlugins = new List<WorkSpacePlugin>();
        private List<WorkSpaceToolbarPlugin> _workSpaceToolbarPlugins = new List<WorkSpaceToolbarPlugin>();
        #endregion
    }
}
