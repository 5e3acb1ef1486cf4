/*
 * Builds a workspace whose single layout cell holds one view item plugin instance, and tracks
 * through Smart Client messages whether this workspace and its view are the ones currently shown.
 * Init loads saved properties, registers three message receivers and keeps their registration
 * tokens so Close can unregister them. Camera items exchanged into the view are persisted as
 * per-index properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using FenvoRo.Tab;

namespace FenvoRo.Client
{
    /// <summary>
    /// This WorkSpacePlugin contains a ViewItemPlugin<br/>
    /// The ViewItemPlugin will automatically be shown when any view uses this workspace plugin<br/>
    /// </summary>
    public class FenvoRoWorkSpacePlugin : WorkSpacePlugin
    {
        private FenvoRoWorkSpaceToolbarPluginInstance.CurrentTab m_enumCurTab;

        /// <summary>
        /// Holds the tokens returned by RegisterReceiver; Close hands each back to
        /// UnRegisterReceiver and then empties the list, so a second Close unregisters nothing.
        /// </summary>
        private List<object> _messageRegistrationObjects = new List<object>();

        /// <summary>
        /// Created once with the plugin; Init inserts this same instance into the view, so
        /// GetDisplayPluginInstance returns the object actually displayed.
        /// </summary>
        private FenvoRoWorkSpaceViewItemPlugin m_objDisplayPlugin = new FenvoRoWorkSpaceViewItemPlugin();

        /// <summary>
        /// Set by ShownWorkSpaceChangedReceiver and read by WorkSpaceStateChangedReceiver to ignore
        /// state changes while another workspace is shown.
        /// </summary>
        private bool _workSpaceSelected;
        /// <summary>
        /// True only while the selected view's object id equals this workspace's ViewAndLayoutItem
        /// id.
        /// </summary>
        private bool _workSpaceViewSelected;

        public FenvoRoWorkSpaceViewItemPlugin GetDisplayPluginInstance()
        {
            return m_objDisplayPlugin;
        }

        public override Guid Id
        {
            get { return FenvoRoDefinition.FenvoRoWorkSpacePluginId; }
        }

        public override string Name
        {
            get { return "Face Application"; }
        }

        public override bool IsSetupStateSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Register for workspace messages and place the view item plugin so it covers the whole workspace.
        /// </summary>
        public override void Init()
        {
            LoadProperties(true);

            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(
                new MessageReceiver(ShownWorkSpaceChangedReceiver),
                new MessageIdFilter(MessageId.SmartClient.ShownWorkSpaceChangedIndication)));

            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(
                new MessageReceiver(WorkSpaceStateChangedReceiver),
                new MessageIdFilter(MessageId.SmartClient.WorkSpaceStateChangedIndication)));

            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(
                    new MessageReceiver(SelectedViewChangedReceiver),
                    new MessageIdFilter("SmartClient.SelectedViewChangedIndication")));

            List<Rectangle> layout = new List<Rectangle>();
            // cover the whole WorkSpace (definition of 'whole' workspace is 999,999) 
            layout.Add(new Rectangle(0, 0, 999, 999));
            // A single rectangle means the layout has exactly one cell, which is why the view item
            // plugin is inserted at index 0.
            ViewAndLayoutItem.Layout = layout.ToArray();

            ViewAndLayoutItem.Name = Name;

            ViewAndLayoutItem.InsertViewItemPlugin(0, m_objDisplayPlugin, new Dictionary<string, string>());
        }

        public override void ViewItemConfigurationModified(int index)
        {
            base.ViewItemConfigurationModified(index);

            // Only built-in camera items are stored; for example, a camera placed at index 0 is
            // saved under the key "Camera0" with its configuration string.
            if (ViewAndLayoutItem.ViewItemId(index) == ViewAndLayoutItem.CameraBuiltinId)
            {
                // Another Camera has just been exchanged into the empty ViewItemPlugin
                SetProperty("Camera" + index, ViewAndLayoutItem.ViewItemConfigurationString(index));
                // SetProperty alone only changes the in-memory value; SaveProperties makes it
                // persist.
                SaveProperties(true);
            }
        }

        /// <summary>
        /// Close WorkSpacePlugin and release resources (if needed)
        /// </summary>
        public override void Close()
        {
            foreach (object obj in _messageRegistrationObjects)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(obj);
            }

            _messageRegistrationObjects.Clear();
        }

        private object ShownWorkSpaceChangedReceiver(Message message, FQID sender, FQID related)
        {
            // The type test runs before the cast, so messages whose data is not an Item mark the
            // workspace as not shown instead of throwing.
            if (message.Data is Item && ((Item)message.Data).FQID.ObjectId == Id)
            {
                _workSpaceSelected = true;
                // Showing this workspace clears any pending notification on it.
                Notification = null;
            }
            else
            {
                _workSpaceSelected = false;
            }

            return null;
        }

        private object WorkSpaceStateChangedReceiver(Message message, FQID sender, FQID related)
        {
            // State messages are only handled while this workspace is the shown one.
            if (_workSpaceSelected)
            {
                WorkSpaceState workSpaceState = (WorkSpaceState)message.Data;
            }

            return null;
        }

        private object SelectedViewChangedReceiver(Message message, FQID sender, FQID related)
        {
            if (message.Data is Item && ((Item)message.Data).FQID.ObjectId == ViewAndLayoutItem.FQID.ObjectId)
            {
                _workSpaceViewSelected = true;
            }
            else
            {
                _workSpaceViewSelected = false;
            }

            return null;
        }
    }
}
