/*
 * Registers the plug-in with the VideoOS Platform host. A static constructor loads two embedded
 * images once per process. Init fills the plug-in lists that the host reads through the overridden
 * properties, and Close empties them again. Only in the Smart Client does Init create the
 * workspace plug-in and register its alarm list display as a view item; the background plug-in is
 * added in every environment.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;
using EvroVel.Client;
using EvroVel.Background;

namespace EvroVel
{
    public class EvroVelDefinition : VideoOS.Platform.PluginDefinition
    {
        private static Image _treeNodeImage;
        private static Image _topTreeNodeImage;
        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();
        private List<WorkSpacePlugin> _workSpacePlugins = new List<WorkSpacePlugin>();
        private List<ViewItemPlugin> _workSpaceViewItemPlugins = new List<ViewItemPlugin>();

        /// <summary>
        /// Fixed identifiers. Id returns EvroVelPluginId, so changing it would make the host treat
        /// this as a different plug-in.
        /// </summary>
        internal static Guid EvroVelPluginId = new Guid("28654fb9-8c70-4de6-9d9c-303971ef8ca6");
        internal static Guid EvroVelKind = new Guid("432605a2-2d8a-4530-a953-e5524fbdc0c8");
        internal static Guid EvroVelBackgroundPlugin = new Guid("4911efc1-68d8-4bf4-8e0e-cdb59757f9d8");
        internal static Guid EvroVelWorkSpacePluginId = new Guid("9eb53c98-a2b3-4b75-bc8e-72bac404fcec");
        internal static Guid EvroVelWorkSpaceViewItemPluginId = new Guid("0ff28b30-1320-4ef1-a2ab-f5f33b2838b0");
        public EvroVelWorkSpacePlugin m_evroVel;

        static EvroVelDefinition()
        {
            //Load images
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string appName = myAssembly.GetName().Name;
            // The resource name is the assembly name plus a fixed suffix. If the resource is
            // missing, the stream is null and the image stays null, so TreeNodeImage or Icon can
            // return null.
            Stream myStream1 = myAssembly.GetManifestResourceStream(appName + ".Resources.EvroVel.bmp");
            if (myStream1 != null)
                _treeNodeImage = Image.FromStream(myStream1);

            Stream myStream2 = myAssembly.GetManifestResourceStream(appName + ".Resources.Server.png");
            if (myStream2 != null)
                _topTreeNodeImage = Image.FromStream(myStream2);
        }

        internal static Image TreeNodeImage
        {
            get { return _treeNodeImage; }
        }

        public override void Init()
        {
            // Outside the Smart Client, m_evroVel stays null and the workspace and view-item lists
            // stay empty.
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
            {
                this.m_evroVel = new EvroVelWorkSpacePlugin();
                _workSpacePlugins.Add(m_evroVel);
                // The view item is the display object owned by the workspace plug-in, so both
                // lists refer to that one instance.
                _workSpaceViewItemPlugins.Add(m_evroVel.m_alarmListDisplay);
            }


            // Init never clears the lists, so a second Init without Close in between would add
            // duplicate entries.
            _backgroundPlugins.Add(new EvroVelBackgroundPlugin());
        }

        public override void Close()
        {
            // The null check covers environments where Init did not create the workspace plug-in.
            if (this.m_evroVel != null)
                this.m_evroVel.m_alarmListDisplay.alarmManger.ui.ClosePlun();
            // After Close, the list properties return empty lists until Init runs again.
            _backgroundPlugins.Clear();
            _workSpacePlugins.Clear();
            _workSpaceViewItemPlugins.Clear();
        }

        public override System.Guid Id
        {
            get { return EvroVelPluginId; }
        }

        public override Guid SharedNodeId
        {
            get { return Guid.Empty; }
        }

        public override string Name
        {
            get { return "EvroVel"; }
        }

        public override string Manufacturer
        {
            get { return "VELDEDOR"; }
        }

        public override string VersionString
        {
            get { return "1.0.4.5"; }
        }

        public override Image Icon
        {
            get { return _topTreeNodeImage; }
        }

        public override UserControl GenerateUserControl()
        {
            return null;
        }

        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        public override List<WorkSpacePlugin> WorkSpacePlugins
        {
            get { return _workSpacePlugins; }
        }

        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _workSpaceViewItemPlugins; }
        }

        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get { return _backgroundPlugins; }
        }
    }
}
