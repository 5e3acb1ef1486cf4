/*
 * Sets up a Smart Client side panel placed in the FenvoRo workspace in its Normal state. It keeps
 * one user control, created with the plugin object. GenerateUserControl and
 * GetFenvoRoSidePanelUserControlInstance both return that same control, so other code can reach
 * the panel the host displays.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using FenvoRo.Conditions;

namespace FenvoRo.Client
{
    public class FenvoRoSidePanelPlugin : SidePanelPlugin
    {
        List<SidePanelPlaceDefinition> _sidePanelPlaceDefinitions;
        
        public override void Init()
        {
            // The placement list is only built in Init, so SidePanelPlaceDefinitions returns null
            // if read before Init runs.
            _sidePanelPlaceDefinitions = new List<SidePanelPlaceDefinition>();
            _sidePanelPlaceDefinitions.Add(new SidePanelPlaceDefinition()
            {
                WorkSpaceId = FenvoRoDefinition.FenvoRoWorkSpacePluginId,
                WorkSpaceStates = new List<WorkSpaceState>() {WorkSpaceState.Normal}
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
        /// GenerateUserControl never builds a new control, so every call returns this one instance.
        /// </summary>
        private FenvoRoSidePanelUserControl m_objSidePanelUserControl = new FenvoRoSidePanelUserControl();
        
        public override Guid Id
        {
            get { return FenvoRoDefinition.FenvoRoSidePanel; }
        }

        public override string Name
        {
            get { return "Face Application"; }
        }

        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions
        {
            get { return _sidePanelPlaceDefinitions; }
        }

        public FenvoRoSidePanelUserControl GetFenvoRoSidePanelUserControlInstance()
        {
            return m_objSidePanelUserControl;
        }
    }
}
