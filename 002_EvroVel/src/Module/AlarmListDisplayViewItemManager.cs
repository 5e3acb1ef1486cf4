namespace EvroVel.Module {
    using VideoOS.Platform.Client;


    public class AlarmListDisplayViewItemManager : ViewItemManager {
        /// <summary>
        /// One control is created with the manager, so every call to GenerateViewItemUserControl
        /// hands back this same instance.
        /// </summary>
        public AlarmListDisplayViewItemControl  ui = new AlarmListDisplayViewItemControl();
        public AlarmListDisplayViewItemManager()
            : base("AlarmListDisplayViewItemManager") {
        }

        /// <summary>
        /// Create a user control that will represent this ViewItem in a live display mode. Implementation
        /// optional as ViewItem content is normally only provided in playback display.
        /// </summary>
        /// <returns></returns>
        public override ViewItemUserControl GenerateViewItemUserControl() {
            return ui;
        }


        /// <summary>
        /// Create a usercontrol that allows users to configure this ViewItem. Implementation optional.
        /// </summary>
        /// <returns></returns>
        public override PropertiesUserControl GeneratePropertiesUserControl()
        {
            // A plain properties control with no settings of its own.
            return new PropertiesUserControl();

        }




    }
}
