namespace EvroVel.Module
{
    using System;
    using VideoOS.Platform.Client;

    public class AlarmListDisplayViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// Created with the plugin; GenerateViewItemManager always returns this same manager.
        /// </summary>
        public AlarmListDisplayViewItemManager alarmManger = new AlarmListDisplayViewItemManager();
        /// <summary>
        /// Static, so all plugin instances share one icon; Icon returns null until something
        /// assigns this field.
        /// </summary>
        protected internal static System.Drawing.Image _treeNodeImage;

        public AlarmListDisplayViewItemPlugin()
        {
        }

        public override Guid Id => new Guid("0ff28b30-abcd-4ef1-a2ab-f5f33b2838b0");

        public override System.Drawing.Image Icon
        {
            get { return _treeNodeImage; }
        }

        public override string Name => "DORDERIX ANPR AlarmList";

        public override bool HideSetupItem => false;

        public override ViewItemManager GenerateViewItemManager()
        {
            return alarmManger;
        }

        public override void Init()
        {
            
        }

        public override void Close()
        {
            //Object may close once, but Init may be called many times in MIP SDK overall lifetime
            //Perform all kind of cleanup operations here
        }
    }
}
