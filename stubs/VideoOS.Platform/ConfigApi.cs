// Stand-in for the host's configuration-API items and its client, answering paths from the site file.
using System;
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace VideoOS.ConfigurationAPI
{
    public class Property
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ConfigurationItem
    {
        public string ItemType { get; set; }
        public string DisplayName { get; set; }
        public string Path { get; set; }
        public Property[] Properties { get; set; } = new Property[0];
    }
}

namespace ConfigAPIClient
{
    /// <summary>
    /// Paths: /CameraGroupFolder (CameraGroup items), /CameraGroup[id] (its CameraFolder),
    /// /CameraGroup[id]/CameraFolder and /Hardware[id]/CameraFolder (Camera items), /HardwareFolder
    /// (Hardware items with Address, Port, UserName, Password), /Hardware[id] (its CameraFolder).
    /// </summary>
    public class ConfigApiClient
    {
        public string ServerAddress { get; set; }
        public int Serverport { get; set; }
        public bool BasicUser { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>Refuses credentials other than the site's.</summary>
        public void Initialize()
        {
            // The user name and password are compared locally with the site file's
            // management-server credentials, with no connection made; ServerAddress, Serverport
            // and BasicUser are ignored, whereas the real client logs in to the server.
            var c = Configuration.Instance.Credential;
            if (Username != c.UserName || Password != c.Password) throw new UnauthorizedAccessException("Login refused for " + Username);
        }

        public ConfigurationItem[] GetChildItems(string path)
        {
            // Items are built from the site file rather than fetched from a server. A path that
            // matches none of the listed forms gives an empty array.
            Site site = Configuration.Instance.Site;
            var result = new List<ConfigurationItem>();
            if (path == "/CameraGroupFolder")
                foreach (SiteGroup g in site.CameraGroups)
                    result.Add(new ConfigurationItem { ItemType = "CameraGroup", DisplayName = g.Name, Path = "/CameraGroup[" + g.Id + "]" });
            else if (path == "/HardwareFolder")
                foreach (SiteHardware hw in site.Hardware)
                    result.Add(new ConfigurationItem
                    {
                        ItemType = "Hardware", DisplayName = hw.Name, Path = "/Hardware[" + hw.Id + "]",
                        Properties = new[] { P("Id", hw.Id.ToString()), P("Address", hw.Address), P("Port", hw.Port.ToString()), P("UserName", hw.User), P("Password", hw.Password) }
                    });
            else if (path.EndsWith("/CameraFolder"))
            {
                string owner = path.Substring(0, path.Length - "/CameraFolder".Length);
                foreach (SiteHardware hw in site.Hardware)
                    foreach (SiteCamera cam in hw.Cameras)
                        if (owner == "/Hardware[" + hw.Id + "]" || site.CameraGroups.Exists(g => owner == "/CameraGroup[" + g.Id + "]" && g.Cameras.Contains(cam.Name)))
                            result.Add(new ConfigurationItem
                            {
                                ItemType = "Camera", DisplayName = cam.Name, Path = "/Camera[" + cam.Id + "]",
                                Properties = new[] { P("Id", cam.Id.ToString()), P("Channel", cam.Channel.ToString()), P("HardwareId", hw.Id.ToString()) }
                            });
            }
            else if (path.StartsWith("/CameraGroup[") || path.StartsWith("/Hardware["))
                result.Add(new ConfigurationItem { ItemType = "CameraFolder", DisplayName = "Cameras", Path = path + "/CameraFolder" });
            return result.ToArray();
        }

        private static Property P(string key, string value) { return new Property { Key = key, Value = value }; }
    }
}
