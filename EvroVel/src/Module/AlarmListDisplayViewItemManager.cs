namespace EvroVel.Module {
    using VideoOS.Platform.Client;


    public class AlarmListDisplayViewItemManager : ViewItemManager {
        /// <summary>
        /// One control is created with the manager; GenerateViewItemUserControl hands it out, and
        /// a new one once it is shown or disposed. This field holds the last one handed out.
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
            if (ui.IsDisposed || ui.Parent != null)
                ui = new AlarmListDisplayViewItemControl();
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
