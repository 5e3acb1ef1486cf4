/*
 * Registers a Smart Client plugin made of a workspace with its display view item, a condition side
 * panel and two workspace toolbar entries, one per tab name. A static constructor loads two
 * embedded images used as icons. Init builds the plugin objects once and adds them to the lists
 * the host reads through the overridden properties. It then wires events so that tab clicks reach
 * both the display and the side panel, condition changes reach the display, and alarm and chat
 * notifications from the shared MilestoneDataInteraction instance reach the display. Close empties
 * the lists and removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using FenvoRo.Tab;
using FenvoRo.Client;
using FenvoRo.Data;

namespace FenvoRo
{
    /// <summary>
    /// This class defines the DorderixFace plugin
    /// </summary>
    public class FenvoRoDefinition : PluginDefinition
    {
        /// <summary>
        /// These two names are passed to the two toolbar constructors in Init, giving one toolbar
        /// entry per tab.
        /// </summary>
        public static string g_szFaceAlarmTabName = "Face Alarm";
        public static string g_szSearchTabName = "Search";
        /// <summary>
        /// The toolbars belong to each instance, while the side panel and workspace below are
        /// static and so shared by every FenvoRoDefinition instance. All four are kept across
        /// Close, and Init creates each one only while it is still null.
        /// </summary>
        public FenvoRoWorkSpaceToolbarPlugin m_objFaceAlarmToolbar = null;
        public FenvoRoWorkSpaceToolbarPlugin m_objSearchToolbar = null;
        public static FenvoRoSidePanelPlugin m_objConditionSidePanel = null;
        public static FenvoRoWorkSpacePlugin m_objFenvoRo = null;

        #region Private fields

        /// <summary>
        /// Each stays null when its embedded resource is absent, and TreeNodeImage and Icon then
        /// return null.
        /// </summary>
        private static System.Drawing.Image _treeNodeImage;
        private static System.Drawing.Image _topTreeNodeImage;

        #endregion

        #region Internal constants

        /// <summary>
        /// These are fixed identifiers. Id returns FenvoRoPluginId, so changing that value changes
        /// the identity under which the host knows this plugin definition.
        /// </summary>
        internal static Guid FenvoRoPluginId = new Guid("e60187c6-5456-4727-84ff-eabb023d6534");
        internal static Guid FenvoRoKind = new Guid("0625dda2-3240-48e0-a1c7-411107ea52e9");
        internal static Guid FenvoRoSidePanel = new Guid("db910058-700b-444c-8cc7-0511804fa547");
        internal static Guid FenvoRoWorkSpacePluginId = new Guid("927e97d4-b09f-4a8c-9172-8cb54e6f9628");
        internal static Guid FenvoRoWorkSpaceViewItemPluginId = new Guid("0b11f2f9-3434-497b-b788-fa6f7af67430");
        internal static Guid FaceSnapViewItemPluginId = new Guid("0b11f2f9-3434-497b-b788-fa6f7af67541");
        internal static Guid HistoryPanelViewItemPluginId = new Guid("0b11f2f9-3434-497b-b799-0b818af9764a");
        #endregion

        #region Static constructor

        /// <summary>
        /// This runs once, before the type is first used. A resource name is the assembly's simple
        /// name plus folder and file, so an assembly named FenvoRo looks up
        /// "FenvoRo.Resources.FenvoRo.bmp". A name that does not match yields a null stream, and
        /// that image is skipped instead of throwing.
        /// </summary>
        static FenvoRoDefinition()
        {
            // Load resource images for the tree nodes: the server icon and the plugin icon

            Assembly assembly = Assembly.GetExecutingAssembly();
            string assemblyName = assembly.GetName().Name;
            Stream stream = assembly.GetManifestResourceStream(assemblyName + ".Resources.FenvoRo.bmp");
            if (stream != null)
            {
                // The stream is left open, because an Image made by FromStream needs its stream
                // for as long as the image is used.
                _treeNodeImage = System.Drawing.Image.FromStream(stream);
            }

            stream = assembly.GetManifestResourceStream(assemblyName + ".Resources.Server.png");
            if (stream != null)
            {
                _topTreeNodeImage = System.Drawing.Image.FromStream(stream);
            }
        }
        internal static System.Drawing.Image TreeNodeImage
        {
            get { return _treeNodeImage; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Outside the Smart Client nothing is created or registered. All four lists stay empty and
        /// the toolbar fields stay null, which also makes Close skip its unsubscribe block.
        /// </summary>
        public override void Init()
        {
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
            {
                if (m_objFaceAlarmToolbar == null)
                {
                    m_objFaceAlarmToolbar = new FenvoRoWorkSpaceToolbarPlugin(g_szFaceAlarmTabName);
                }
                if (m_objSearchToolbar == null)
                {
                    m_objSearchToolbar = new FenvoRoWorkSpaceToolbarPlugin(g_szSearchTabName);
                }

                if (m_objConditionSidePanel == null)
                {
                    m_objConditionSidePanel = new FenvoRoSidePanelPlugin();
                }

                if (m_objFenvoRo == null)
                {
                    m_objFenvoRo = new FenvoRoWorkSpacePlugin();
                }

                // The lists are filled only here. Close clears them, so an Init after Close
                // registers the kept objects again into empty lists.
                _workSpacePlugins.Add(m_objFenvoRo);
                // The view item plugin is not created here; it comes from the workspace plugin,
                // and it is the same object whose display control receives every handler below.
                _viewItemPlugin.Add(m_objFenvoRo.GetDisplayPluginInstance());
                _sidePanelPlugins.Add(m_objConditionSidePanel);
                _workSpaceToolbarPlugins.Add(m_objFaceAlarmToolbar);
                _workSpaceToolbarPlugins.Add(m_objSearchToolbar);

                // Every handler is subscribed on the single display user control reached through
                // m_objFenvoRo, so the display plugin must hand back the same instance on each
                // call or events reach a control that is never shown.
                m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().ConditionsChangedNotify += m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance().fnHandleConditionsParamChangedAlarm;

                // Both toolbars feed the same two handlers, so a click on either tab is seen by
                // the display and by the side panel.
                m_objSearchToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify += m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance().fnHandleTabChangedEvent;
                m_objFaceAlarmToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify += m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance().fnHandleTabChangedEvent;
                m_objSearchToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify += m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().fnHandleTabChangedEvent;
                m_objFaceAlarmToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify += m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().fnHandleTabChangedEvent;


                // The alarm source outlives this definition, so Close unsubscribes these handlers
                // again, as all the others above.
                MilestoneDataInteraction.GetInstance().MilestoneAlarmNotify += m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance().fnHandleMilestoneAlarmCallBack;
                MilestoneDataInteraction.GetInstance().ChatNotify += m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance().fnHandleMilestoneChatCallBack;
            }
        }


        /// <summary>
        /// The registration lists are cleared and the handlers Init subscribed are removed; the
        /// plugin objects stay alive for a later Init, which subscribes them again.
        /// </summary>
        public override void Close()
        {
            // Clearing comes first, so the properties return empty lists even when the unsubscribe
            // block below is skipped.
            _sidePanelPlugins.Clear();
            _viewItemPlugin.Clear();
            _workSpacePlugins.Clear();
            _workSpaceToolbarPlugins.Clear();

            // The face alarm toolbar is non-null only after Init has run in the Smart Client,
            // where the side panel, workspace and search toolbar were created too. The
            // dereferences inside depend on that.
            if (m_objFaceAlarmToolbar != null)
            {
                // The display control is fetched once and used for every removal, and each -=
                // removes only a handler bound to that same control instance.
                FenvoRoWorkSpaceViewItemUserControl objDisplay = m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance();
                m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().ConditionsChangedNotify -= objDisplay.fnHandleConditionsParamChangedAlarm;
                m_objSearchToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify -= objDisplay.fnHandleTabChangedEvent;
                m_objFaceAlarmToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify -= objDisplay.fnHandleTabChangedEvent;
                m_objSearchToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify -= m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().fnHandleTabChangedEvent;
                m_objFaceAlarmToolbar.GetFenvoRoWorkSpaceToolbarPluginInstance().TabClickNotify -= m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().fnHandleTabChangedEvent;
                // Removing these handlers from the shared alarm source is what stops the display
                // control from receiving alarm and chat callbacks after Close.
                MilestoneDataInteraction.GetInstance().MilestoneAlarmNotify -= objDisplay.fnHandleMilestoneAlarmCallBack;
                MilestoneDataInteraction.GetInstance().ChatNotify -= objDisplay.fnHandleMilestoneChatCallBack;
            }
        }
        #endregion

        #region Public properties

		/// <summary>
		/// PluginDefinition Id
		/// </summary>
		public override Guid Id
		{
			// This returns the definition's own identifier, not FenvoRoWorkSpacePluginId or the
			// view item identifiers declared above.
			get { return FenvoRoPluginId; }
		}

		/// <summary>
		/// Shared node Id
		/// </summary>
		public override Guid SharedNodeId
		{
			get { return System.Guid.Empty; } // no default shared tree node
		}

        /// <summary>
        /// PluginDefinition name
        /// </summary>
        public override String Name
        {
            get { return "FenvoRo"; }
        }

		/// <summary>
		/// PluginDefinition manufacturer
		/// </summary>
		public override String Manufacturer
		{
			get { return "VELDEDOR"; }
		}

        /// <summary>
        /// PluginDefinition version
        /// </summary>
        public override String VersionString
        {
            get { return "1.0.4.5"; }
        }

        /// <summary>
        /// PluginDefinition WorkSpaceToolbarPlugins
        /// </summary>
        public override System.Collections.Generic.List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins
        {
            // The live list is returned rather than a copy, so entries added by Init and removed
            // by Close show through without the host fetching it again.
            get { return _workSpaceToolbarPlugins; }
        }

        /// <summary>
        /// PluginDefinition Icon
        /// </summary>
        public override System.Drawing.Image Icon
        {
            // The icon comes from Server.png; FenvoRo.bmp is exposed separately through
            // TreeNodeImage.
            get { return _topTreeNodeImage; }
        }

        public override UserControl GenerateUserControl()
        {
            // No user control is generated for this definition.
            return null;
        }

        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        /// <summary>
        /// PluginDefinition ViewItemPlugins
        /// </summary>
        public override System.Collections.Generic.List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        public override System.Collections.Generic.List<SidePanelPlugin> SidePanelPlugins
        {
            get { return _sidePanelPlugins; }
        }

        public override System.Collections.Generic.List<WorkSpacePlugin> WorkSpacePlugins
        {
            get { return _workSpacePlugins; }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// These lists are created with the instance and never replaced. The four getters hand out
        /// these same objects, which Init fills and Close clears.
        /// </summary>
        private List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();
        private List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();
        private List<WorkSpacePlugin> _workSpacePlugins = new List<WorkSpacePlugin>();
        private List<WorkSpaceToolbarPlugin> _workSpaceToolbarPlugins = new List<WorkSpaceToolbarPlugin>();
        #endregion
    }
}
