using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform.Client;
using EvroVel.Module;

namespace EvroVel.Client
{
    /// <summary>
    /// The workspace of the plug-in: one view whose only view item is the ANPR alarm list.
    /// </summary>
    public class EvroVelWorkSpacePlugin : WorkSpacePlugin
    {
        /// <summary>
        /// The view item placed in this workspace; EvroVelDefinition registers and closes this
        /// same instance.
        /// </summary>
        public AlarmListDisplayViewItemPlugin m_alarmListDisplay = new AlarmListDisplayViewItemPlugin();

        public override Guid Id
        {
            get { return EvroVelDefinition.EvroVelWorkSpacePluginId; }
        }

        public override string Name
        {
            get { return "ANPR AlarmList"; }
        }

        public override bool IsSetupStateSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Places the alarm list so it covers the whole workspace (999,999 is the whole area).
        /// </summary>
        public override void Init()
        {
            ViewAndLayoutItem.Layout = new Rectangle[] { new Rectangle(0, 0, 999, 999) };
            ViewAndLayoutItem.Name = Name;
            ViewAndLayoutItem.InsertViewItemPlugin(0, m_alarmListDisplay, new Dictionary<string, string>());
        }

        public override void Close()
        {
        }
    }
}
