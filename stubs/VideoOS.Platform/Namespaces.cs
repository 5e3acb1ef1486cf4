// Stand-in for the host SDK's smaller namespaces: background plug-ins, admin nodes, login settings, and namespaces the parts only import.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public virtual List<EnvironmentType> TargetEnvironments { get { return new List<EnvironmentType> { EnvironmentType.Service }; } }
    }
}

namespace VideoOS.Platform.Admin
{
    public class ItemNode { }
}

namespace VideoOS.Platform.Login
{
    public class LoginSettings
    {
        public bool IsBasicUser { get; set; }
    }

    public static class LoginSettingsCache
    {
        /// <summary>The site's login is a basic user's (user name and password from the site file).</summary>
        public static LoginSettings GetLoginSettings(Item site) { return new LoginSettings { IsBasicUser = true }; }
    }
}

namespace VideoOS.Platform.Live { internal class LiveNamespace { } }
namespace VideoOS.Platform.Util { internal class UtilNamespace { } }
namespace VideoOS.Platform.UI { internal class UINamespace { } }
namespace VideoOS.Platform.Proxy { internal class ProxyNamespace { } }
namespace VideoOS.Platform.Proxy.ConfigurationAPI { internal class ConfigurationAPINamespace { } }
namespace VideoOS.Platform.Config { internal class ConfigNamespace { } }
namespace VideoOS.Platform.ConfigurationItems { internal class ConfigurationItemsNamespace { } }
