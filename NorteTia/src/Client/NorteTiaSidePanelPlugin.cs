/*
 * Shows a side panel only in the plugin's own workspace while it is in its Normal state. One user
 * control is created with the plugin, and both GenerateUserControl and
 * GetSCWorkSpaceSidePanelUserControlInstance return that same object, so handlers attached before
 * the host asks for the control still reach the one it displays.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using NorteTia.Conditions;

namespace NorteTia.Client
{
    public class NorteTiaSidePanelPlugin : SidePanelPlugin
    {
        /// <summary>
        /// Stays null until Init runs, and each Init replaces it with a new one-entry list.
        /// </summary>
        List<SidePanelPlaceDefinition> _sidePanelPlaceDefinitions;

        /// <summary>
        /// The single control the side panel shows; GenerateUserControl hands it out on every call.
        /// </summary>
        private SCWorkSpaceSidePanelUserControl m_objSidePanelUserControl = new SCWorkSpaceSidePanelUserControl();

        public override void Init()
        {
            // Limits the panel to the plugin's own workspace in its Normal state only.
            _sidePanelPlaceDefinitions = new List<SidePanelPlaceDefinition>();
            _sidePanelPlaceDefinitions.Add(new SidePanelPlaceDefinition()
            {
                WorkSpaceId = NorteTiaDefinition.NorteTiaWorkSpacePluginId,
                WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal }
            });
        }

        public override void Close()
        {
        }

        public override SidePanelUserControl GenerateUserControl()
        {
            return m_objSidePanelUserControl;
        }

        /// <summary>
        /// Returns the shared NorteTiaDefinition.NorteTiaSidePanel constant, so this plugin's
        /// identity is set in one place.
        /// </summary>
        public override Guid Id
        {
            get { return NorteTiaDefinition.NorteTiaSidePanel; }
        }

        public override string Name
        {
            get { return "People Counting"; }
        }

        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions
        {
            get { return _sidePanelPlaceDefinitions; }
        }

        /// <summary>
        /// Returns the same object as GenerateUserControl; NorteTiaDefinition uses it to subscribe
        /// the control to condition and tab events.
        /// </summary>
        public SCWorkSpaceSidePanelUserControl GetSCWorkSpaceSidePanelUserControlInstance()
        {
            return m_objSidePanelUserControl;
        }
    }
}
