// Stand-in for the host SDK's client plug-in types: view items, workspaces, side panels, toolbars and the video controls plug-ins embed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace VideoOS.Platform.Client
{
    public enum WorkSpaceState { Normal, Setup }

    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual Image Icon { get { return null; } }
        public virtual bool HideSetupItem { get { return false; } }
        public abstract ViewItemManager GenerateViewItemManager();
        public virtual void Init() { }
        public virtual void Close() { }
    }

    public class ViewItemManager
    {
        public ViewItemManager(string name) { Name = name; }
        public string Name { get; private set; }
        public virtual ViewItemUserControl GenerateViewItemUserControl() { return new ViewItemUserControl(); }
        public virtual PropertiesUserControl GeneratePropertiesUserControl() { return new PropertiesUserControl(); }
    }

    public class ViewItemUserControl : UserControl
    {
        protected bool _selected;

        public event EventHandler ClickEvent;
        public event EventHandler DoubleClickEvent;

        public virtual void Init() { }
        public virtual void Close() { }
        public virtual void Print() { }
        /// <summary>
        /// This only writes a log entry and nothing is printed, unlike the SDK's method, which
        /// prints the item.
        /// </summary>
        public void Print(string name, string extraInformation) { EnvironmentManager.Instance.Log(false, "Print", name + ": " + extraInformation); }
        public virtual bool Maximizable { get { return false; } }
        public virtual bool Selectable { get { return false; } }
        public virtual bool ShowToolbar { get { return true; } }

        /// <summary>The host draws a frame around the selected item.</summary>
        public virtual bool Selected
        {
            get { return _selected; }
            set { _selected = value; BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
        }

        protected void FireClickEvent() { if (ClickEvent != null) ClickEvent(this, EventArgs.Empty); }
        protected void FireDoubleClickEvent() { if (DoubleClickEvent != null) DoubleClickEvent(this, EventArgs.Empty); }
    }

    public class PropertiesUserControl : UserControl
    {
        public virtual void Init() { }
        public virtual void Close() { }
    }

    public class ViewAndLayoutItem : Item
    {
        private readonly SortedDictionary<int, KeyValuePair<ViewItemPlugin, Dictionary<string, string>>> _viewItems = new SortedDictionary<int, KeyValuePair<ViewItemPlugin, Dictionary<string, string>>>();

        internal ViewAndLayoutItem(Guid id, string name)
            : base(new FQID(Configuration.Instance.MasterSite.FQID.ServerId, Guid.Empty, id, FolderType.No, Kind.View), name) { }

        /// <summary>The places of the view items, in a 1000 x 1000 grid.</summary>
        public Rectangle[] Layout { get; set; } = new Rectangle[0];

        /// <summary>The built-in camera view item's id.</summary>
        public Guid CameraBuiltinId { get { return new Guid("f9e3b9d2-3b9d-4b1e-8d5a-1c3f9e0c7a01"); } }

        public void InsertViewItemPlugin(int index, ViewItemPlugin plugin, Dictionary<string, string> properties)
        {
            _viewItems[index] = new KeyValuePair<ViewItemPlugin, Dictionary<string, string>>(plugin, properties);
        }

        public Guid ViewItemId(int index) { return _viewItems.ContainsKey(index) ? _viewItems[index].Key.Id : Guid.Empty; }

        public string ViewItemConfigurationString(int index)
        {
            if (!_viewItems.ContainsKey(index)) return "";
            var parts = new List<string>();
            foreach (var p in _viewItems[index].Value) parts.Add(p.Key + "=" + p.Value);
            return string.Join(";", parts);
        }

        internal ViewItemPlugin ViewItemPluginAt(int index) { return _viewItems.ContainsKey(index) ? _viewItems[index].Key : null; }
    }

    public abstract class WorkSpacePlugin
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private ViewAndLayoutItem _viewAndLayoutItem;

        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual bool IsSetupStateSupported { get { return false; } }
        public abstract void Init();
        public abstract void Close();
        public virtual void ViewItemConfigurationModified(int index) { }

        /// <summary>Text the host shows on the workspace's tab until it is shown.</summary>
        public string Notification { get; set; }

        public ViewAndLayoutItem ViewAndLayoutItem
        {
            get { return _viewAndLayoutItem ?? (_viewAndLayoutItem = new ViewAndLayoutItem(Id, Name)); }
        }

        /// <summary>
        /// This does nothing, so values given to SetProperty exist only in memory for this run. In
        /// the SDK, LoadProperties reads them from the server.
        /// </summary>
        public void LoadProperties(bool userPrivate) { }
        /// <summary>
        /// This also does nothing, so no property is kept between runs, unlike the SDK, which
        /// stores the properties on the server.
        /// </summary>
        public void SaveProperties(bool userPrivate) { }
        public void SetProperty(string key, string value) { _properties[key] = value; }
        public string GetProperty(string key) { string v; return _properties.TryGetValue(key, out v) ? v : null; }
    }

    public class WorkSpaceToolbarPlaceDefinition
    {
        public List<Guid> WorkSpaceIds { get; set; } = new List<Guid>();
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }

    public abstract class WorkSpaceToolbarPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract WorkSpaceToolbarPluginInstance GenerateWorkSpaceToolbarPluginInstance();
        public WorkSpaceToolbarPlaceDefinition WorkSpaceToolbarPlaceDefinition { get; } = new WorkSpaceToolbarPlaceDefinition();
    }

    public abstract class WorkSpaceToolbarPluginInstance
    {
        public string Title { get; set; }
        public abstract void Init(Item window);
        public abstract void Activate();
        public abstract void Close();
    }

    public class SidePanelPlaceDefinition
    {
        public Guid WorkSpaceId { get; set; }
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }

    public abstract class SidePanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract SidePanelUserControl GenerateUserControl();
        public virtual List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions { get { return new List<SidePanelPlaceDefinition>(); } }
    }

    public class SidePanelUserControl : UserControl
    {
        public virtual void Init() { }
        public virtual void Close() { }
    }

    public abstract class OptionsDialogPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
    }

    /// <summary>Shows the camera's name and the time it is at: now when live, else the time of the last playback indication.</summary>
    public class ImageViewerControl : UserControl
    {
        private readonly Timer _clock = new Timer { Interval = 1000 };
        private object _receiver;
        private DateTime? _playbackTime;

        public ImageViewerControl()
        {
            BackColor = Color.Black;
            ForeColor = Color.White;
            DoubleBuffered = true;
            _clock.Tick += (s, e) => Invalidate();
        }

        public FQID CameraFQID { get; set; }
        public bool EnableRecordedImageDisplayedEvent { get; set; }
        public bool EnableMouseControlledPtz { get; set; }
        public bool EnableMousePtzEmbeddedHandler { get; set; }
        public bool EnableDigitalZoom { get; set; }
        public bool Selected { get; set; }

        public void Initialize()
        {
            if (_receiver == null)
                _receiver = EnvironmentManager.Instance.RegisterReceiver(PlaybackTime, new MessageIdFilter(MessageId.SmartClient.PlaybackCurrentTimeIndication));
        }

        public void Connect() { _clock.Start(); Invalidate(); }

        public void Disconnect() { _clock.Stop(); EnvironmentManager.Instance.UnRegisterReceiver(_receiver); _receiver = null; }

        private object PlaybackTime(Message message, FQID dest, FQID source)
        {
            _playbackTime = (DateTime)message.Data;
            if (IsHandleCreated) BeginInvoke((Action)Invalidate);
            return null;
        }

        /// <summary>
        /// No video is decoded or drawn: the control paints only the camera's name and a time,
        /// refreshed each second while connected, whereas the SDK's image viewer shows the camera's
        /// live or recorded images.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Item camera = Configuration.Instance.GetItem(CameraFQID);
            if (camera == null) return;
            DateTime t = _playbackTime.HasValue ? _playbackTime.Value.ToLocalTime() : DateTime.Now;
            TextRenderer.DrawText(e.Graphics, camera.Name + "  " + t.ToString("yyyy-MM-dd HH:mm:ss"), Font, new Point(8, 8), ForeColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Disconnect(); _clock.Dispose(); }
            base.Dispose(disposing);
        }
    }

    /// <summary>Lists the cameras it is given.</summary>
    public class PlaybackUserControl : UserControl
    {
        private readonly Label _cameras = new Label { Dock = DockStyle.Fill, ForeColor = Color.White };

        public PlaybackUserControl()
        {
            BackColor = Color.FromArgb(30, 30, 30);
            Controls.Add(_cameras);
        }

        /// <summary>
        /// This only fills a label with the names of cameras found in the configuration and skips
        /// unknown ones, with no time line or playback controls as in the SDK's control.
        /// </summary>
        public void SetCameras(List<FQID> cameras)
        {
            var names = new List<string>();
            foreach (FQID f in cameras) { Item i = Configuration.Instance.GetItem(f); if (i != null) names.Add(i.Name); }
            _cameras.Text = string.Join(", ", names);
        }
    }
}
