using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace ValdeNix.Client
{
    public class ValdeNixViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// Created once per plugin, so every view item of this type shares this manager and its
        /// state.
        /// </summary>
        private ValdeNixViewItemManager m_objValdeNixViewItemManager = new ValdeNixViewItemManager();

        public ValdeNixViewItemPlugin()
        {
        }

        /// <summary>
        /// Initialize the ViewItemPlugin
        /// 
        /// Called when the system is configured.  
        /// Your plugin should register for all the parts of the configuration that is of interest to it
        /// </summary>
        public override void Init()
        {
        }

        /// <summary>
        /// Close the ViewItemPlugin
        /// 
        /// Called when system is disconnecting.  
        /// Your plugin should do clean up of resources.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Return the guid of this plugin
        /// </summary>
        public override Guid Id
        {
            get { return ValdeNixDefinition.ValdeNixViewItemPlugin; }
        }

        /// <summary>
        /// Return the image that visually identifies this plugin
        /// </summary>
        public override System.Drawing.Image Icon
        {
            get { return ValdeNixDefinition.TreeNodeImage; }
        }

        /// <summary>
        /// Return the localized name of this plugin
        /// </summary>
        public override string Name
        {
            // A fixed string, returned the same regardless of language.
            get { return "BodyCamera"; }
        }

        /// <summary>
        /// The system calls this method the first time any plugin
        /// needs to display this view item.
        /// 
        /// Subsequent instances of this view item will use this
        /// same manager object.
        /// 
        /// This methods lets you connect the view item manager with the
        /// display adapter for this view item.
        /// </summary>
        /// <returns>A ViewItemManager</returns>
        public override VideoOS.Platform.Client.ViewItemManager GenerateViewItemManager()
        {
            // Returns the same manager on every call rather than a new one.
            return this.m_objValdeNixViewItemManager;
        }

        /// <summary>
        /// Gives other code the manager the client uses, as a reference rather than a copy.
        /// </summary>
        public ValdeNixViewItemManager GetValdeNixViewItemManagerInstance()
        {
            return this.m_objValdeNixViewItemManager;
        }
    }
}
