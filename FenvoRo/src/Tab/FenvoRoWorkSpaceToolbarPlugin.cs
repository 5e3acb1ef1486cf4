using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace FenvoRo.Tab
{
    public class FenvoRoWorkSpaceToolbarPlugin : WorkSpaceToolbarPlugin
    {
        /// <summary>
        /// Fixed id shared by every instance of this plugin, whatever the title.
        /// </summary>
        private static readonly Guid PluginId = new Guid("FC687611-341C-5443-AF85-75B9A3214A16");

        private String _title;
        bool _toolBarSelected;
        /// <summary>
        /// One instance per plugin is created up front and reused, so repeated generation returns
        /// the same object and events stay wired.
        /// </summary>
        FenvoRoWorkSpaceToolbarPluginInstance _toolbarPluginInstance = new FenvoRoWorkSpaceToolbarPluginInstance();

        public FenvoRoWorkSpaceToolbarPlugin(String title)
        {
            _title = title;
        }
        /// <summary>
        /// When overridden in a derrived class, gets the unique id of the plugin.
        /// </summary>
        /// <value></value>
        public override Guid Id
        {
            get { return PluginId; }
        }

        /// <summary>
        /// When overridden in a derrived class, gets the name of the plugin.
        /// </summary>
        /// <value></value>
        public override string Name
        {
            get { return "Set view item background name sample work space toolbar plugin"; }
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        public override void Init()
        {
            // Limits the toolbar to this plug-in's own workspace in the normal state.
            WorkSpaceToolbarPlaceDefinition.WorkSpaceIds = new System.Collections.Generic.List<Guid>() {
                FenvoRoDefinition.FenvoRoWorkSpacePluginId
            };
            WorkSpaceToolbarPlaceDefinition.WorkSpaceStates = new System.Collections.Generic.List<WorkSpaceState>() { 
                WorkSpaceState.Normal 
            };
        }

        /// <summary>
        /// Close this instance.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Generates the new background toolbar control
        /// </summary>
        /// <returns>New background control</returns>
        public override WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance()
        {
            // Sets the title before returning, since the instance's Init copies it into Title.
            _toolbarPluginInstance.SetTitle(_title);
            return _toolbarPluginInstance;
        }

        /// <summary>
        /// Gives access to the same instance the client gets, so callers can subscribe to
        /// TabClickNotify.
        /// </summary>
        public FenvoRoWorkSpaceToolbarPluginInstance GetFenvoRoWorkSpaceToolbarPluginInstance()
        {
            return _toolbarPluginInstance;
        }

    }
}
