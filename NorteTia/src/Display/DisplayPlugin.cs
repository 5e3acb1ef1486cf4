/*
 * Registers a view item plugin under a fixed id and name, and loads its tree icon from an embedded
 * bitmap in the constructor. It keeps one DisplayManager for its lifetime, and
 * GenerateViewItemManager and GetDisplayManagerInstance both return it, so outside code can reach
 * the control the platform shows. Init and Close do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VideoOS.Platform;
using VideoOS.Platform.Client;
using System.Reflection;
namespace NorteTia.Display
{
    public class DisplayPlugin : ViewItemPlugin
    {
        #region 变量
        //设定图片
        private static Image _treeNodeImage = null;
        private DisplayManager m_objDisplayManager = new DisplayManager();
        #endregion

        #region 外部函数
        public override Guid Id
        {
            get { return NorteTiaDefinition.NorteTiaWorkSpaceViewItemPluginId; }
        }

        public override Image Icon
        {
            get { return _treeNodeImage; }
        }

        public override string Name
        {
            get { return "WorkSpace Plugin View Item"; }
        }

        public override bool HideSetupItem
        {
            get { return false; }
        }
        #endregion

        public DisplayPlugin()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The resource name is this assembly name plus the folder path; if the bitmap is
            // renamed or moved, the stream lookup returns null and the image cannot load.
            string assemblyName = assembly.GetName().Name;
            //设定此Tab对应的树上的图片
            _treeNodeImage = Image.FromStream(assembly.GetManifestResourceStream(assemblyName + ".Resources.NorteTiaWorkSpace.bmp"));
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            return m_objDisplayManager;
        }

        public override void Init()
        {

        }

        public override void Close()
        {

        }

        public DisplayManager GetDisplayManagerInstance()
        {
            return m_objDisplayManager;
        }
    }
}
