using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using NorteTia.Display;

namespace NorteTia.Client
{
    /// <summary>
    /// This WorkSpacePlugin contains the people counting view item (DisplayPlugin), shown over the whole workspace.
    /// </summary>
    public class NorteTiaWorkSpacePlugin : WorkSpacePlugin
    {
        /// <summary>
        /// The instance inserted into the view, so callers reach the item actually shown.
        /// </summary>
        private DisplayPlugin m_objDisplayPlugin = new DisplayPlugin();

        public DisplayPlugin GetDisplayPluginInstance()
        {
            return m_objDisplayPlugin;
        }

        public override Guid Id
        {
            get { return NorteTiaDefinition.NorteTiaWorkSpacePluginId; }
        }

        public override string Name
        {
            get { return "People Counting"; }
        }

        public override bool IsSetupStateSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Place the view item plugin so it covers the whole workspace.
        /// </summary>
        public override void Init()
        {
            // cover the whole WorkSpace (definition of 'whole' workspace is 999,999)
            ViewAndLayoutItem.Layout = new Rectangle[] { new Rectangle(0, 0, 999, 999) };
            ViewAndLayoutItem.Name = Name;
            ViewAndLayoutItem.InsertViewItemPlugin(0, m_objDisplayPlugin, new Dictionary<string, string>());
        }

        public override void Close()
        {
        }
    }
}
