/*
 * Builds a view item manager that keeps one DisplayUserControl, created with the manager, and
 * gives that same control to the platform and to other callers; each properties request gets a new
 * blank control.
 */
using System.Windows.Forms;

using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace NorteTia.Display
{
    public class DisplayManager : VideoOS.Platform.Client.ViewItemManager
	{

        /// <summary>
        /// Created once per manager, so every call to either getter shares this instance.
        /// </summary>
        private DisplayUserControl m_objDisplayUserControl = new DisplayUserControl();
        public DisplayManager()
			: base("HistoryViewItemManager")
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

        public DisplayUserControl GetDisplayUserControlInstance()
        {
            return m_objDisplayUserControl;
        }
	}
}
