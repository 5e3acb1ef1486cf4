using System;
using System.Drawing;
using System.Reflection;
using VideoOS.Platform.Client;

namespace FenvoRo.Client
{
    /// <summary>
    /// View Item plugin of the workspace.<br/>
    /// The allocated area of the ViewItemPlugin is determined by the layout given in the 
    /// workspace plugin.
    /// </summary>
    public class FenvoRoWorkSpaceViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// The same manager is returned on every GenerateViewItemManager call, so
        /// GetDisplayManagerInstance reaches the manager in use.
        /// </summary>
        private FenvoRoWorkSpaceViewItemManager m_objDisplayManager = new FenvoRoWorkSpaceViewItemManager();
        private static System.Drawing.Image _treeNodeImage;

        public FenvoRoWorkSpaceViewItemPlugin()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string assemblyName = myAssembly.GetName().Name;
            // The resource name is built from the assembly name, so renaming the assembly or the
            // bitmap makes the stream null and the image load fails. The static image is reloaded
            // by every new instance.
            _treeNodeImage = System.Drawing.Image.FromStream(myAssembly.GetManifestResourceStream(assemblyName + ".Resources.FenvoRoWorkSpace.bmp")); 
        }

        public override Guid Id
        {
            get { return FenvoRoDefinition.FenvoRoWorkSpaceViewItemPluginId; }
        }

        public override System.Drawing.Image Icon
        {
            get { return _treeNodeImage; }
        }

        public override string Name
        {
            get { return "WorkSpace Plugin View Item"; }
        }

        public override bool HideSetupItem
        {
            get
            {
                return false;
            }
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            return m_objDisplayManager;
        }

        public override void Init()
        {
            // no specific initialization needed for this plugin
        }

        public override void Close()
        {
            // no specific close needed for this plugin
        }
        
        public FenvoRoWorkSpaceViewItemManager GetDisplayManagerInstance()
        {
            return m_objDisplayManager;
        }
    }
}
