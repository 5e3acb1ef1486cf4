/*
 * Registers the plugin and builds the pieces it exposes. Init creates the preview and playback
 * workspace toolbars and the workspace plugin once. Only in the Smart Client does it publish them
 * through the list properties and wire both toolbars' tab events to one view user control, so
 * activating either tab tells that control which mode is current. A background plugin is added in
 * every environment. Close reverses this: it shuts the user control, unsubscribes the handler and
 * empties the lists. The static constructor loads the tree icons from embedded resources before
 * any instance exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Background;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Util;
using VideoOS.Platform.Live;
using ValdeNix.Tab;
using ValdeNix.Client;
using ValdeNix.Background;
namespace ValdeNix
{
    /// <summary>
    /// The list properties return whatever Init has added. Before Init and after Close, each list
    /// is empty.
    /// </summary>
    public class ValdeNixDefinition : PluginDefinition
    {
        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();

        private List<OptionsDialogPlugin> _optionsDialogPlugins = new List<OptionsDialogPlugin>();

        private List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();

        /// <summary>
        /// These stay null until Init, which reuses them if it runs again.
        /// </summary>
        public DorderixBodyCameraToolbarPlugin m_objPreviewToolbar = null;
        public DorderixBodyCameraToolbarPlugin m_objPlaybackToolbar = null;
        public ValdeNixWorkSpacePlugin m_objValdeNix = null;
        /// <summary>
        /// The toolbar instance's Activate compares its stored title to these strings with ==, so
        /// the padding spaces are part of the match. Reassigning one after Init would leave the
        /// toolbar holding the old title, and no tab event would fire for it.
        /// </summary>
        public static string g_szPreviewTabName = "       Live View         ";
        public static string g_szPlaybackTabName = "       Playback         ";

        //Tyr System Tree Icon
        private static Image _treeNodeImage;
        private static Image _topTreeNodeImage;

        internal static Image TreeNodeImage
        {
            get
            {
                return _treeNodeImage;
            }
        }

        /// <summary>
        /// Resource names are the assembly name plus the path, e.g. an assembly named ValdeNix
        /// would look up ValdeNix.Resources.ValdeNix.bmp. A missing resource leaves the image null
        /// rather than throwing.
        /// </summary>
        static ValdeNixDefinition()
        {
            // Load the icon from disk
            var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string thisAssemblyName = thisAssembly.GetName().Name;
            var imageStream = thisAssembly.GetManifestResourceStream(thisAssemblyName + ".Resources.ValdeNix.bmp");
            if (imageStream != null)
            {
                _treeNodeImage = Image.FromStream(imageStream);
            }

            // This image backs the Icon property, while the bitmap above backs TreeNodeImage.
            var serverNodeImageStream = thisAssembly.GetManifestResourceStream(thisAssemblyName + ".Resources.Server.png");
            if (serverNodeImageStream != null)
            {
                _topTreeNodeImage = Image.FromStream(serverNodeImageStream);
            }
        }

        public override void Init()
        {
            EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixDefinition", "entry bodycamera plugin", null);
            // The null checks keep one toolbar and workspace object per definition, so a later
            // Init reuses the objects whose events were subscribed earlier.
            if (null == m_objPreviewToolbar)
            {
                m_objPreviewToolbar = new DorderixBodyCameraToolbarPlugin(g_szPreviewTabName);
            }

            if (null == m_objPlaybackToolbar)
            {
                m_objPlaybackToolbar = new DorderixBodyCameraToolbarPlugin(g_szPlaybackTabName);
            }

            if (null == m_objValdeNix)
            {
                m_objValdeNix = new ValdeNixWorkSpacePlugin();
            }
            //是否是客户端
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
            {
                //添加相应功能门代码
                _workSpacePlugins.Add(m_objValdeNix);
                // The view item plugin is taken from the workspace plugin created above rather
                // than built separately.
                _viewItemPlugin.Add(m_objValdeNix.GetValdeNixViewItemPluginInstance());
                //添加即时回放窗口
                _workSpaceToolbarPlugins.Add(m_objPreviewToolbar);
                _workSpaceToolbarPlugins.Add(m_objPlaybackToolbar);

                // Each toolbar plugin hands the platform the same instance it returns here.
                // Subscribing on it therefore reaches the object whose Activate raises
                // TabClickNotify. Both toolbars feed one handler, which receives Preview or
                // Playback.
                m_objPreviewToolbar.GetDorderixBodyCameraToolbarPluginInstance().TabClickNotify += m_objValdeNix.GetValdeNixViewItemPluginInstance().GetValdeNixViewItemManagerInstance().GetValdeNixViewItemUserControlInstance().fnHandleTabChangedEvent;
                m_objPlaybackToolbar.GetDorderixBodyCameraToolbarPluginInstance().TabClickNotify += m_objValdeNix.GetValdeNixViewItemPluginInstance().GetValdeNixViewItemManagerInstance().GetValdeNixViewItemUserControlInstance().fnHandleTabChangedEvent;
                
            }
            // This is added outside the Smart Client check, so background work is registered in
            // every environment. Each Init adds a new instance, and Close clears the list.
            _backgroundPlugins.Add(new ValdeNixBackgroundPlugin());

        }

        /// <summary>
        /// Requires Init to have run, because m_objValdeNix is only created there.
        /// </summary>
        public override void Close()
        {
            // The control is closed first, then the same handler is removed. Since -= matches on
            // target and method, the chain must return the same control object that Init
            // subscribed.
            m_objValdeNix.GetValdeNixViewItemPluginInstance().GetValdeNixViewItemManagerInstance().GetValdeNixViewItemUserControlInstance().MyClose();
            // Init subscribes the tab handler again.
            m_objPreviewToolbar.GetDorderixBodyCameraToolbarPluginInstance().TabClickNotify -= m_objValdeNix.GetValdeNixViewItemPluginInstance().GetValdeNixViewItemManagerInstance().GetValdeNixViewItemUserControlInstance().fnHandleTabChangedEvent;
            m_objPlaybackToolbar.GetDorderixBodyCameraToolbarPluginInstance().TabClickNotify -= m_objValdeNix.GetValdeNixViewItemPluginInstance().GetValdeNixViewItemManagerInstance().GetValdeNixViewItemUserControlInstance().fnHandleTabChangedEvent;

            // Emptying the lists lets a following Init add its entries without duplicates.
            _viewItemPlugin.Clear();
            _backgroundPlugins.Clear();
            _workSpaceToolbarPlugins.Clear();
            _workSpacePlugins.Clear();
        }

        private List<string> _messageIdStrings = new List<string>();
        public override List<string> PluginDefinedMessageIds
        {
            get { return _messageIdStrings; }
        }

        private List<SecurityAction> _securityActions = new List<SecurityAction>();
        public override List<SecurityAction> SecurityActions
        {
            get { return _securityActions; }
            // The setter discards assignments, so the getter keeps returning the same list, which
            // nothing here fills.
            set { }
        }


        //The ID which uniquely identifies this plugin.
        internal static System.Guid ValdeNixPluginId = new System.Guid("14876f85-959b-4b18-a0e7-4adcc7a50912");
        public override Guid Id
        {
            get { return ValdeNixPluginId; }
        }

        //Provides the unique ID of the ItemManager the plugin uses.
        internal static System.Guid ValdeNixKind = new System.Guid("c0d76721-f05f-460f-91a9-6f6c0c133a9e");
        internal static System.Guid ValdeNixSidePanel = new System.Guid("45b93420-31b6-4e8b-a4fb-ec5f16460602");
        internal static System.Guid ValdeNixViewItemPlugin = new System.Guid("61aa7ade-afd3-441a-bebe-a964a2f35c33");
        internal static System.Guid ValdeNixOptionsDialog = new System.Guid("7ee2dc72-804a-4f59-b8ec-17221c341e61");
        internal static System.Guid ValdeNixBackgroundPlugin = new System.Guid("e77946c1-3496-41a1-be11-adefcb953e18");
        /// <summary>
        /// DorderixBodyCameraToolbarPlugin.Init uses this id to limit both toolbars to this
        /// workspace.
        /// </summary>
        internal static System.Guid ValdeNixWorkSpacePluginId = new System.Guid("c63046ff-b90d-45db-a2c4-63c80c24508d");
        internal static System.Guid ValdeNixWorkSpaceViewItemPluginId = new System.Guid("ee16b730-b1c4-4675-8f2e-1881103eea4b");

        public override Guid SharedNodeId
        {
            get { return System.Guid.Empty; }
        }

        public override string Name
        {
            get { return "ValdeNix"; }
        }

        public override string Manufacturer
        {
            get { return "VELDEDOR"; }
        }


        public override string VersionString
        {
            get { return "1.0.4.5"; }
        }

        //Provides a bitmap to be used in the place tree.
        public override Image Icon
        {
            // This is null if Server.png was not found among the embedded resources.
            get { return _topTreeNodeImage; }
        }

        private List<ItemNode> _itemNodes = new List<ItemNode>();
        public override List<ItemNode> ItemNodes
        {
            get { return _itemNodes; }
        }


        //Generate a UserControl which the plugin will insert into the System management area.
        //Return null if you do not wish to use this feature.
        private System.Windows.Forms.UserControl _treeNodeInofUserControl;
        public override System.Windows.Forms.UserControl GenerateUserControl()
        {
            return null;
        }

        //Should the user control be resized to fill the entire panel into which it is inserted.
        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        /// <summary>
        /// This list holds the workspace's view item plugin only after Init has run in the Smart
        /// Client. Elsewhere it stays empty.
        /// </summary>
        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        /// <summary>
        /// The openion dialog plugins provied by this plugin.
        /// </summary>
        public override List<OptionsDialogPlugin> OptionsDialogPlugins
        {
            get { return _optionsDialogPlugins; }
        }

        /// <summary>
        /// The side panel plugins provided by this plugin
        /// </summary>
        private List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();
        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get { return _sidePanelPlugins; }
        }

        /// <summary>
        /// 工作空间
        /// </summary>
        private List<WorkSpacePlugin> _workSpacePlugins = new List<WorkSpacePlugin>();
        public override List<WorkSpacePlugin> WorkSpacePlugins
        {
            get { return _workSpacePlugins; }
        }

        /// <summary>
        /// 工作空间工具条
        /// </summary>
        /// <value>The workspace toolbar plugins.</value>
        private List<WorkSpaceToolbarPlugin> _workSpaceToolbarPlugins = new List<WorkSpaceToolbarPlugin>();
        public override List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins
        {
            get { return _workSpaceToolbarPlugins; }
        }

        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get { return _backgroundPlugins; }
        }


	
    }

}
