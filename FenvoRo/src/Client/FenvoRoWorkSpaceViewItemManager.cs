using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace FenvoRo.Client
{
    /// <summary>
    /// Manager for the workspace view item.<br/>
    /// It supplies the user control that displays data.
    /// </summary>
    public class FenvoRoWorkSpaceViewItemManager : ViewItemManager
    {
        /// <summary>
        /// One control is created with the manager and returned on every call, so
        /// GetDisplayUserControlInstance gives the control that is displayed.
        /// </summary>
        private FenvoRoWorkSpaceViewItemUserControl m_objDisplayUserControl = new FenvoRoWorkSpaceViewItemUserControl(); 
        /// <summary>
        /// Construct manager for ViewItemPlugin.
        /// </summary>
        public FenvoRoWorkSpaceViewItemManager()
            : base("FenvoRoWorkSpaceViewItemManager")
        {
        }
        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return m_objDisplayUserControl;
        }
        public override PropertiesUserControl GeneratePropertiesUserControl()
        {
            return new PropertiesUserControl();
        }

        public FenvoRoWorkSpaceViewItemUserControl GetDisplayUserControlInstance()
        {
            return m_objDisplayUserControl;
        }
    }
}
