// Stand-in for the host SDK's configuration: the management server, hardware and cameras, read from the site file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace VideoOS.Platform
{
    public class Configuration
    {
        private static Configuration _instance;
        private static readonly object _lock = new object();
        private readonly List<Item> _top = new List<Item>();
        private readonly Dictionary<Guid, Item> _byId = new Dictionary<Guid, Item>();

        /// <summary>The site read from VMS_SITE_FILE, else from site.json beside this assembly (where it was built to, also when shadow-copied).</summary>
        public static Configuration Instance
        {
            get
            {
                lock (_lock)
                {
                    // The configuration is built from the JSON site file on first use, with no
                    // login or server connection, whereas in the SDK it comes from the server the
                    // client logged in to.
                    if (_instance == null) _instance = new Configuration(Load(SitePath()));
                    return _instance;
                }
            }
        }

        internal static string SitePath()
        {
            string path = System.Environment.GetEnvironmentVariable("VMS_SITE_FILE");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Configuration).Assembly.CodeBase).LocalPath), "site.json");
            return path;
        }

        internal static Site Load(string path) { return JsonConvert.DeserializeObject<Site>(File.ReadAllText(path)); }

        internal Site Site { get; private set; }
        internal Item MasterSite { get; private set; }
        internal NetworkCredential Credential { get; private set; }

        internal Configuration(Site site)
        {
            Site = site;
            SiteServer ms = site.ManagementServer;
            string port = System.Environment.GetEnvironmentVariable("VMS_SERVER_PORT");
            var serverId = new ServerId(ms.Name, string.IsNullOrEmpty(port) ? ms.Port : int.Parse(port), ms.Id);
            MasterSite = new Item(new FQID(serverId, Guid.Empty, ms.Id, FolderType.SystemDefined, Kind.Server), ms.Name);
            Credential = new NetworkCredential(ms.User, ms.Password);
            Add(MasterSite, null);
            foreach (SiteHardware hw in site.Hardware)
            {
                var hwItem = new Item(new FQID(serverId, ms.Id, hw.Id, FolderType.SystemDefined, Kind.Hardware), hw.Name);
                hwItem.Properties["Address"] = hw.Address;
                hwItem.Properties["Port"] = hw.Port.ToString();
                hwItem.Properties["UserName"] = hw.User;
                hwItem.Properties["Password"] = hw.Password;
                Add(hwItem, MasterSite);
                foreach (SiteCamera cam in hw.Cameras)
                {
                    var camItem = new Item(new FQID(serverId, hw.Id, cam.Id, FolderType.No, Kind.Camera), cam.Name);
                    camItem.Properties["Channel"] = cam.Channel.ToString();
                    Add(camItem, hwItem);
                }
            }
        }

        private void Add(Item item, Item parent)
        {
            _byId[item.FQID.ObjectId] = item;
            if (parent == null) _top.Add(item); else parent.Children.Add(item);
        }

        public List<Item> GetItems() { return GetItems(ItemHierarchy.SystemDefined); }

        /// <summary>
        /// The hierarchy argument is ignored, so every call returns the same server-rooted tree,
        /// whereas the SDK returns the user-defined tree or both trees when asked.
        /// </summary>
        public List<Item> GetItems(ItemHierarchy hierarchy) { return new List<Item>(_top); }

        /// <summary>One folder per server holding every item of the kind.</summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            var folder = new Item(new FQID(MasterSite.FQID.ServerId, MasterSite.FQID.ObjectId, Guid.Empty, FolderType.SystemDefined, kind), MasterSite.Name);
            foreach (Item item in _byId.Values)
                if (item.FQID.Kind == kind) folder.Children.Add(item);
            return new List<Item> { folder };
        }

        public Item GetItem(FQID fqid) { return fqid == null ? null : GetItem(fqid.ObjectId); }

        internal Item GetItem(Guid id) { Item item; return _byId.TryGetValue(id, out item) ? item : null; }
    }

    internal class Site
    {
        public SiteServer ManagementServer;
        public List<SiteHardware> Hardware = new List<SiteHardware>();
        public List<SiteGroup> CameraGroups = new List<SiteGroup>();
    }

    internal class SiteServer
    {
        public string Name; public int Port; public Guid Id; public string User; public string Password;
    }

    internal class SiteHardware
    {
        public string Name; public string Address; public int Port; public string User; public string Password; public Guid Id;
        public List<SiteCamera> Cameras = new List<SiteCamera>();
    }

    internal class SiteCamera
    {
        public string Name; public Guid Id; public int Channel;
        public List<SiteSequence> Recordings = new List<SiteSequence>();
    }

    internal class SiteSequence { public DateTime Start; public DateTime End; }

    internal class SiteGroup { public string Name; public Guid Id; public List<string> Cameras = new List<string>(); }
}
