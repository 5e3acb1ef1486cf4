/*
 * Defines a toolbar tab that appears only on the people counting workspace, and only in its normal
 * state. Each plugin is built with a title and owns one instance, which gets that title again
 * every time the host asks for an instance.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace NorteTia.Tab
{
    /// <summary>
    /// One tab of the people counting workspace; its title tells the instance which tab it is.
    /// </summary>
    public class NorteTiaWorkSpaceToolbarPlugin : WorkSpaceToolbarPlugin
    {
        /// <summary>
        /// A fixed id shared by every object of this class, so tabs with different titles all
        /// report the same Id.
        /// </summary>
        private static readonly Guid PluginId = new Guid("3E9A2C17-5D40-4B8F-9C61-A0F7B2D4E853");

        private String _title;
        /// <summary>
        /// One instance per plugin, reused so that TabClickNotify stays wired.
        /// </summary>
        NorteTiaWorkSpaceToolbarPluginInstance _toolbarPluginInstance = new NorteTiaWorkSpaceToolbarPluginInstance();

        public NorteTiaWorkSpaceToolbarPlugin(String title)
        {
            _title = title;
        }

        public override Guid Id
        {
            get { return PluginId; }
        }

        public override string Name
        {
            get { return "People counting work space toolbar plugin"; }
        }

        public override void Init()
        {
            // Limits the tab to this one workspace.
            WorkSpaceToolbarPlaceDefinition.WorkSpaceIds = new List<Guid>() { NorteTiaDefinition.NorteTiaWorkSpacePluginId };
            // The tab is not placed in any other workspace state.
            WorkSpaceToolbarPlaceDefinition.WorkSpaceStates = new List<WorkSpaceState>() { WorkSpaceState.Normal };
        }

        public override void Close()
        {
        }

        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            // The same object is returned on every call, so handlers wired to it through
            // GetNorteTiaWorkSpaceToolbarPluginInstance stay attached.
            _toolbarPluginInstance.SetTitle(_title);
            return _toolbarPluginInstance;
        }

        public NorteTiaWorkSpaceToolbarPluginInstance GetNorteTiaWorkSpaceToolbarPluginInstance()
        {
            return _toolbarPluginInstance;
        }
    }
}
