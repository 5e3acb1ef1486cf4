// Stand-in for the host SDK's environment: process-local message routing, logging, playback controllers and the site login.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        private static readonly EnvironmentManager _instance = new EnvironmentManager();
        private readonly List<KeyValuePair<MessageReceiver, MessageFilter>> _receivers = new List<KeyValuePair<MessageReceiver, MessageFilter>>();

        public static EnvironmentManager Instance { get { return _instance; } }

        /// <summary>Service unless the hosting program says otherwise (the example host sets SmartClient).</summary>
        public EnvironmentType EnvironmentType { get; set; } = EnvironmentType.Service;

        public Mode Mode { get; set; } = Mode.ClientLive;

        public Item MasterSite { get { return Configuration.Instance.MasterSite; } }

        public NetworkCredential LoginNetworkCredential { get { return Configuration.Instance.Credential; } }

        public object RegisterReceiver(MessageReceiver receiver, MessageFilter filter)
        {
            var token = new KeyValuePair<MessageReceiver, MessageFilter>(receiver, filter);
            lock (_receivers) _receivers.Add(token);
            return token;
        }

        public void UnRegisterReceiver(object token)
        {
            if (token == null) return;
            lock (_receivers) _receivers.Remove((KeyValuePair<MessageReceiver, MessageFilter>)token);
        }

        /// <summary>Delivers the message in this process: to a playback controller named by the destination, then to every receiver whose filter matches.</summary>
        public void SendMessage(Message message, FQID destination = null, FQID source = null)
        {
            PlaybackController controller = PlaybackController.Find(destination);
            if (controller != null && message.MessageId == MessageId.SmartClient.PlaybackCommand)
            {
                controller.Command((PlaybackCommandData)message.Data);
                return;
            }
            List<KeyValuePair<MessageReceiver, MessageFilter>> copy;
            lock (_receivers) copy = new List<KeyValuePair<MessageReceiver, MessageFilter>>(_receivers);
            foreach (var r in copy)
            {
                if (r.Value == null || r.Value.Matches(message.MessageId))
                    r.Key(message, destination, source);
            }
        }

        public void Log(bool isError, string where, string text) { Log(null, isError, where, text, null); }

        public void Log(bool isError, string where, string text, Exception ex) { Log(null, isError, where, text, ex); }

        public void Log(string module, bool isError, string where, string text) { Log(module, isError, where, text, null); }

        /// <summary>
        /// Writes one line to standard error in this stub, unlike the SDK, which writes to its own
        /// log file.
        /// </summary>
        public void Log(string module, bool isError, string where, string text, Exception ex)
        {
            Console.Error.WriteLine("{0:HH:mm:ss.fff} {1} [{2}] {3}: {4}{5}", DateTime.Now, isError ? "ERROR" : "INFO",
                module ?? "", where, text, ex == null ? "" : " " + ex);
        }
    }

    /// <summary>Playback controller: keeps a time, moves it on Goto and while playing, and tells every receiver in the process.</summary>
    internal class PlaybackController
    {
        private static readonly List<PlaybackController> _all = new List<PlaybackController>();
        private readonly System.Threading.Timer _timer;
        private double _speed;

        internal PlaybackController()
        {
            FQID = new FQID(Configuration.Instance.MasterSite.FQID.ServerId, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.Window);
            Time = DateTime.UtcNow;
            _timer = new System.Threading.Timer(Tick, null, Timeout.Infinite, Timeout.Infinite);
            lock (_all) _all.Add(this);
        }

        internal FQID FQID { get; private set; }
        internal DateTime Time { get; private set; }

        internal static PlaybackController Find(FQID fqid)
        {
            if (fqid == null) return null;
            lock (_all) return _all.Find(c => c.FQID.ObjectId == fqid.ObjectId);
        }

        internal void Command(PlaybackCommandData data)
        {
            switch (data.Command)
            {
                case "Goto": Time = data.DateTime.ToUniversalTime(); Indicate(); break;
                case "PlayStop": _speed = 0; _timer.Change(Timeout.Infinite, Timeout.Infinite); break;
                case "PlayForward": _speed = data.Speed == 0 ? 1 : data.Speed; _timer.Change(200, 200); break;
                case "PlayReverse": _speed = -(data.Speed == 0 ? 1 : data.Speed); _timer.Change(200, 200); break;
            }
        }

        private void Tick(object state)
        {
            Time = Time.AddSeconds(0.2 * _speed);
            Indicate();
        }

        private void Indicate()
        {
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.PlaybackCurrentTimeIndication, Time), null, FQID);
        }
    }

    public class ClientControl
    {
        private static readonly ClientControl _instance = new ClientControl();
        public static ClientControl Instance { get { return _instance; } }

        public FQID GeneratePlaybackController() { return new PlaybackController().FQID; }

        /// <summary>Applies the host's dark theme to the control and its children.</summary>
        public void RegisterUIControlForAutoTheming(Control control)
        {
            // This stub sets fixed dark colours once, unlike the SDK's auto theming, which applies
            // the current Smart Client theme and keeps the control in step when that theme
            // changes.
            control.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            control.ForeColor = System.Drawing.Color.WhiteSmoke;
            ThemeCells(control);
        }

        /// <summary>Grid cells take the theme's background too; colours the grid sets itself stand.</summary>
        private static void ThemeCells(Control control)
        {
            var grid = control as DataGridView;
            if (grid != null) grid.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            foreach (Control child in control.Controls) ThemeCells(child);
        }
    }
}
