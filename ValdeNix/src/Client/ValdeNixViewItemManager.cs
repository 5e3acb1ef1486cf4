using VideoOS.Platform.Client;

namespace ValdeNix.Client
{
    /// <summary>
    /// Manager of the BodyCamera view item. It holds one user control, returned on every call, so
    /// the definition's tab handlers and MyClose reach the control that is displayed.
    /// </summary>
    public class ValdeNixViewItemManager : ViewItemManager
    {
        private ValdeNixViewItemUserControl m_objValdeNixViewItemUserControl = new ValdeNixViewItemUserControl();

        public ValdeNixViewItemManager()
            : base("ValdeNixViewItemManager")
        {
        }

        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return m_objValdeNixViewItemUserControl;
        }

        public override PropertiesUserControl GeneratePropertiesUserControl()
        {
            return new PropertiesUserControl();
        }

        public ValdeNixViewItemUserControl GetValdeNixViewItemUserControlInstance()
        {
            return m_objValdeNixViewItemUserControl;
        }
    }
}
