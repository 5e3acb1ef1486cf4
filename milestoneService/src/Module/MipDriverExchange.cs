/*
 * Builds the shared device list by logging in to the VMS configuration API and walking every
 * hardware item and its cameras. Each camera gets the platform FQID with the same object id. Each
 * device is then probed over its own interface. Only after all of that is the shared list
 * replaced, in one assignment. Readers get the list itself rather than a copy, and a reload swaps
 * in a new list instead of editing the old one. A background thread keeps re-reading the channel
 * lists of gateways until it is told to stop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using ConfigAPIClient;
using milestoneService.Manage;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace milestoneService.Module
{
    /// <summary>
    /// Owner of the shared device list (each hardware of the VMS configuration with its cameras as
    /// channels) and of the single face-library server record.
    /// </summary>
    public static class MipDriverExchange
    {
        public static WebClient m_webClient = new WebClient();
        /// <summary>
        /// This list is only ever replaced, never edited, by fnLoadDeviceInfo. A caller still
        /// holding the old list keeps seeing the old devices after a reload.
        /// </summary>
        private static List<DorderixDeviceSDKInfo> m_lstDeviceInfo = new List<DorderixDeviceSDKInfo>();
        private static DorderixDeviceInfo m_faceLibDeviceInfo = new DorderixDeviceInfo();

        public static List<DorderixDeviceSDKInfo> fnGetDeviceInfo() { return m_lstDeviceInfo; }

        public static DorderixDeviceInfo fnGetFaceLibDeviceInfo() { return m_faceLibDeviceInfo; }

        public static void fnSetFaceLibDeviceInfo(DorderixDeviceInfo deviceInfo) { m_faceLibDeviceInfo = deviceInfo; }

        /// <summary>Logs in to the VMS's configuration with the given account and builds the device list.</summary>
        public static void fnLoadDeviceInfo(string szUserName, string szPassword)
        {
            // The configuration API is addressed at the same host and port as the master site the
            // platform environment is connected to.
            ServerId server = EnvironmentManager.Instance.MasterSite.FQID.ServerId;
            ConfigApiClient client = new ConfigApiClient
            {
                ServerAddress = server.ServerHostname, Serverport = server.Serverport, BasicUser = true, Username = szUserName, Password = szPassword
            };
            client.Initialize();
            List<Item> lstCamera = new List<Item>();
            // Only the direct children of each top camera item are collected, giving one flat list
            // to match configured cameras against.
            foreach (Item folder in Configuration.Instance.GetItemsByKind(Kind.Camera))
                lstCamera.AddRange(folder.GetChildren());

            List<DorderixDeviceSDKInfo> lstDevice = new List<DorderixDeviceSDKInfo>();
            foreach (ConfigurationItem hardware in client.GetChildItems("/HardwareFolder"))
            {
                DorderixDeviceSDKInfo device = new DorderixDeviceSDKInfo();
                device.m_iID = Value(hardware, "Id");
                device.m_szIP = Value(hardware, "Address");
                Uri uri;
                if (Uri.TryCreate(device.m_szIP, UriKind.Absolute, out uri))
                    device.m_szIP = uri.Host;
                // A missing Port property leaves an empty text, which Convert.ToInt32 rejects. The
                // exception stops the load before m_lstDeviceInfo is replaced, so the previous
                // list stays in use.
                device.m_iPort = Convert.ToInt32(Value(hardware, "Port"));
                device.m_szUserName = Value(hardware, "UserName");
                device.m_szPWD = Value(hardware, "Password");
                foreach (ConfigurationItem camera in client.GetChildItems(hardware.Path + "/CameraFolder"))
                {
                    DorderixChannel channel = new DorderixChannel();
                    channel.m_iID = Value(camera, "Id");
                    channel.m_szName = camera.DisplayName;
                    channel.m_iChannel = Convert.ToInt32(Value(camera, "Channel"));
                    // Find scans the whole camera list for each configured camera. A camera with
                    // no matching object id keeps a null m_FQID.
                    Item item = lstCamera.Find(c => c.FQID.ObjectId.ToString() == channel.m_iID);
                    if (item != null)
                        channel.m_FQID = item.FQID;
                    device.m_lstChannel.Add(channel);
                }
                // Devices are probed one after another inside the loop, so a load takes as long as
                // all the probes together.
                fnProbeDevice(device);
                lstDevice.Add(device);
            }
            m_lstDeviceInfo = lstDevice;
        }

        /// <summary>
        /// Asks the device what it is and can do: login (its cameras' status), gateway or not, SDK
        /// port, metadata, ANPR and face abilities; a gateway's body cameras from its device list.
        /// </summary>
        public static void fnProbeDevice(DorderixDeviceSDKInfo device)
        {
            // A failed login marks every channel offline and skips the remaining queries, so the
            // gateway flag, the SDK port and the abilities keep whatever values they had.
            bool bLogin = ExchangeWithDevice.LoginCheck(device);
            foreach (DorderixChannel channel in device.m_lstChannel)
                channel.m_szStatus = bLogin ? "online" : "offline";
            if (!bLogin)
                return;
            device.m_bDorderixGateWay = ExchangeWithDevice.LoginCheckDorderixGateWay(device) == 0;
            device.m_iSDKPort = ExchangeWithDevice.fnGetSDKPort(device);
            ExchangeWithDevice.fnGetMetaAbilityOne(device, "Responding");
            ExchangeWithDevice.fnGetANPRAbilityOne(device);
            ExchangeWithDevice.fnGetFaceAbilityOne(device);
            // The gateway flag must be set first, because only gateways have their body-camera
            // list read.
            if (device.m_bDorderixGateWay)
                ExchangeWithDevice.fnGetDorderixChannelList(device);
        }

        private static Thread m_pollThread;
        /// <summary>Time between two polls of the gateways' device lists.</summary>
        public static int m_iPollInterval = 5000;

        /// <summary>Polls every gateway's device list, so body cameras go online and offline.</summary>
        public static void fnStartGatewayPoll()
        {
            Thread thread = new Thread(() =>
            {
                // The loop runs only while m_pollThread still names this thread. Clearing the
                // field, or starting a new poll, makes this thread finish after its current sleep
                // and pass.
                while (m_pollThread == Thread.CurrentThread)
                {
                    Thread.Sleep(m_iPollInterval);
                    // ToArray takes a snapshot, so a reload that swaps the list during a pass does
                    // not disturb this pass. The stop check is repeated before each gateway so a
                    // stop cuts the pass short.
                    foreach (DorderixDeviceSDKInfo device in m_lstDeviceInfo.ToArray())
                        if (device.m_bDorderixGateWay && m_pollThread == Thread.CurrentThread)
                            ExchangeWithDevice.fnGetDorderixChannelList(device);
                }
            }) { IsBackground = true, Name = "Gateway poll" };
            // The field is set before Start so that the new thread's first check finds itself.
            m_pollThread = thread;
            thread.Start();
        }

        /// <summary>
        /// Stopping only clears the field. The thread is not joined, and it notices the change
        /// within one interval.
        /// </summary>
        public static void fnStopGatewayPoll() { m_pollThread = null; }

        private static string Value(ConfigurationItem item, string szKey)
        {
            // A missing property gives an empty text rather than null, so callers can always read
            // the result.
            Property property = Util.GetProperty(item, szKey);
            return property == null ? "" : property.Value;
        }
    }
}
