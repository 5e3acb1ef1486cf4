// Stand-in for the host SDK's core types: plug-in definition, environment, configuration items and identifiers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SmartClient")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VmsServer")]

namespace VideoOS.Platform
{
    public delegate object MessageReceiver(Message message, FQID dest, FQID source);

    public enum EnvironmentType { SmartClient, Service, Administration, Standalone }

    public enum Mode { ClientLive, ClientPlayback, ClientSetup }

    public enum FolderType { No, SystemDefined, UserDefined }

    public enum ItemHierarchy { SystemDefined, UserDefined, Both }

    public static class Kind
    {
        public static readonly Guid Server = new Guid("6e1a6d52-0b4d-4a3c-9d4c-0f6c0e5b0a01");
        public static readonly Guid Hardware = new Guid("6e1a6d52-0b4d-4a3c-9d4c-0f6c0e5b0a02");
        public static readonly Guid Camera = new Guid("6e1a6d52-0b4d-4a3c-9d4c-0f6c0e5b0a03");
        public static readonly Guid View = new Guid("6e1a6d52-0b4d-4a3c-9d4c-0f6c0e5b0a04");
        public static readonly Guid Window = new Guid("6e1a6d52-0b4d-4a3c-9d4c-0f6c0e5b0a05");
    }

    public class ServerId
    {
        public ServerId(string serverHostname, int serverport, Guid id) { ServerHostname = serverHostname; Serverport = serverport; Id = id; }
        public string ServerHostname { get; set; }
        public int Serverport { get; set; }
        public Guid Id { get; set; }
        public override bool Equals(object obj) { var o = obj as ServerId; return o != null && o.Id == Id; }
        public override int GetHashCode() { return Id.GetHashCode(); }
    }

    public class FQID
    {
        public FQID() { }
        public FQID(ServerId serverId, Guid parentId, Guid objectId, FolderType folderType, Guid kind)
        {
            ServerId = serverId; ParentId = parentId; ObjectId = objectId; FolderType = folderType; Kind = kind;
        }
        public ServerId ServerId { get; set; }
        public Guid ParentId { get; set; }
        public Guid ObjectId { get; set; }
        public FolderType FolderType { get; set; }
        public Guid Kind { get; set; }

        public bool EqualGuids(FQID other)
        {
            return other != null && other.ObjectId == ObjectId && other.Kind == Kind;
        }
        public override bool Equals(object obj) { return EqualGuids(obj as FQID) && ((FQID)obj).ParentId == ParentId; }
        public override int GetHashCode() { return ObjectId.GetHashCode(); }
        public override string ToString()
        {
            return "FQID: Server:" + (ServerId == null ? "" : ServerId.ServerHostname) + " Parent:" + ParentId + " Object:" + ObjectId + " Kind:" + Kind;
        }
        public XmlNode ToXmlNode()
        {
            var doc = new XmlDocument();
            XmlElement e = doc.CreateElement("FQID");
            e.SetAttribute("ServerHostname", ServerId == null ? "" : ServerId.ServerHostname);
            e.SetAttribute("ParentId", ParentId.ToString());
            e.SetAttribute("ObjectId", ObjectId.ToString());
            e.SetAttribute("FolderType", FolderType.ToString());
            e.SetAttribute("Kind", Kind.ToString());
            doc.AppendChild(e);
            return e;
        }
    }

    public class Item
    {
        internal readonly List<Item> Children = new List<Item>();
        public Item() { FQID = new FQID(); Properties = new Dictionary<string, string>(); }
        public Item(FQID fqid, string name) { FQID = fqid; Name = name; Properties = new Dictionary<string, string>(); }
        public FQID FQID { get; set; }
        public string Name { get; set; }
        public ServerId ServerId { get { return FQID.ServerId; } }
        public Dictionary<string, string> Properties { get; private set; }
        public virtual List<Item> GetChildren() { return new List<Item>(Children); }
    }

    public class SecurityAction
    {
        public SecurityAction(string id, string name) { Id = id; Name = name; }
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class CommunicationMIPException : Exception
    {
        public CommunicationMIPException(string message) : base(message) { }
    }

    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual Guid SharedNodeId { get { return Guid.Empty; } }
        public virtual string Manufacturer { get { return ""; } }
        public virtual string VersionString { get { return ""; } }
        public virtual Image Icon { get { return null; } }
        public abstract void Init();
        public abstract void Close();
        public virtual UserControl GenerateUserControl() { return null; }
        public virtual bool UserControlFillEntirePanel { get { return false; } }
        public virtual List<string> PluginDefinedMessageIds { get { return new List<string>(); } }
        public virtual List<SecurityAction> SecurityActions { get { return new List<SecurityAction>(); } set { } }
        public virtual List<Admin.ItemNode> ItemNodes { get { return new List<Admin.ItemNode>(); } }
        public virtual List<ViewItemPlugin> ViewItemPlugins { get { return new List<ViewItemPlugin>(); } }
        public virtual List<OptionsDialogPlugin> OptionsDialogPlugins { get { return new List<OptionsDialogPlugin>(); } }
        public virtual List<SidePanelPlugin> SidePanelPlugins { get { return new List<SidePanelPlugin>(); } }
        public virtual List<WorkSpacePlugin> WorkSpacePlugins { get { return new List<WorkSpacePlugin>(); } }
        public virtual List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins { get { return new List<WorkSpaceToolbarPlugin>(); } }
        public virtual List<BackgroundPlugin> BackgroundPlugins { get { return new List<BackgroundPlugin>(); } }
    }
}
