using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform.Client;

namespace ValdeNix.Client
{
    /// <summary>
    /// The body-camera workspace. It shows one BodyCamera view item over the whole workspace; the
    /// Live View and Playback toolbars attach to its Id.
    /// </summary>
    public class ValdeNixWorkSpacePlugin : WorkSpacePlugin
    {
        /// <summary>
        /// Inserted into the view in Init and returned by GetValdeNixViewItemPluginInstance, so the
        /// definition wires the tabs to the control that is shown.
        /// </summary>
        private ValdeNixViewItemPlugin m_objValdeNixViewItemPlugin = new ValdeNixViewItemPlugin();

        public ValdeNixViewItemPlugin GetValdeNixViewItemPluginInstance()
        {
            return m_objValdeNixViewItemPlugin;
        }

        public override Guid Id
        {
            get { return ValdeNixDefinition.ValdeNixWorkSpacePluginId; }
        }

        public override string Name
        {
            get { return "Body Camera"; }
        }

        public override bool IsSetupStateSupported
        {
            get { return false; }
        }

        public override void Init()
        {
            // cover the whole WorkSpace (definition of 'whole' workspace is 999,999)
            List<Rectangle> layout = new List<Rectangle>();
            layout.Add(new Rectangle(0, 0, 999, 999));
            ViewAndLayoutItem.Layout = layout.ToArray();
            ViewAndLayoutItem.Name = Name;
            ViewAndLayoutItem.InsertViewItemPlugin(0, m_objValdeNixViewItemPlugin, new Dictionary<string, string>());
        }

        public override void Close()
        {
        }
    }
}
