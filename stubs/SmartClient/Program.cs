// Stand-in for the VMS desktop client: loads plug-in assemblies, initialises their definitions and shows their workspaces in one window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace SmartClient
{
    public static class Program
    {
        private static readonly List<string> _pluginDirectories = new List<string>();

        /// <summary>Arguments: plug-in assemblies, or folders whose assemblies are all tried; none means this program's folder.</summary>
        [STAThread]
        public static void Main(string[] args)
        {
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPluginDirectories;
            var files = new List<string>();
            foreach (string arg in args.Length > 0 ? args : new[] { AppDomain.CurrentDomain.BaseDirectory })
            {
                string path = Path.GetFullPath(arg);
                if (Directory.Exists(path)) files.AddRange(Directory.GetFiles(path, "*.dll"));
                else files.Add(path);
                _pluginDirectories.Add(Directory.Exists(path) ? path : Path.GetDirectoryName(path));
            }
            var definitions = new List<PluginDefinition>();
            foreach (string file in files)
            {
                Type[] types;
                try { types = Assembly.LoadFrom(file).GetTypes(); }
                catch (Exception ex) { EnvironmentManager.Instance.Log(true, "SmartClient", "cannot load " + file, ex); continue; }
                foreach (Type t in types.Where(t => typeof(PluginDefinition).IsAssignableFrom(t) && !t.IsAbstract))
                    definitions.Add((PluginDefinition)Activator.CreateInstance(t));
            }
            Application.EnableVisualStyles();
            Application.Run(new HostForm(definitions));
        }

        private static Assembly ResolveFromPluginDirectories(object sender, ResolveEventArgs e)
        {
            string name = new AssemblyName(e.Name).Name;
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null) return loaded;
            foreach (string dir in _pluginDirectories)
            {
                string file = Path.Combine(dir, name + ".dll");
                if (File.Exists(file)) return Assembly.LoadFrom(file);
            }
            return null;
        }
    }

    /// <summary>
    /// One tab per workspace: its toolbar tabs across the top, its side panels on the left and its
    /// view items placed by the layout (a 1000 x 1000 grid) in the rest.
    /// </summary>
    public class HostForm : Form
    {
        private readonly List<PluginDefinition> _definitions;
        private readonly List<Action> _closers = new List<Action>();
        private readonly TabControl _workspaces = new TabControl { Dock = DockStyle.Fill };
        private readonly Item _window = new Item(new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.Window), "Main window");

        public HostForm(List<PluginDefinition> definitions)
        {
            _definitions = definitions;
            Text = "Example host";
            Size = new Size(1400, 900);
            WindowState = FormWindowState.Maximized;
            BackColor = Color.FromArgb(40, 40, 40);
            Controls.Add(_workspaces);
            foreach (PluginDefinition d in definitions) { d.Init(); _closers.Add(d.Close); }
            foreach (PluginDefinition d in definitions)
            {
                foreach (BackgroundPlugin b in d.BackgroundPlugins.Where(b => b.TargetEnvironments.Contains(EnvironmentType.SmartClient))) { b.Init(); _closers.Add(b.Close); }
                foreach (ViewItemPlugin v in d.ViewItemPlugins) { v.Init(); _closers.Add(v.Close); }
                foreach (WorkSpaceToolbarPlugin t in d.WorkSpaceToolbarPlugins) { t.Init(); _closers.Add(t.Close); }
                foreach (SidePanelPlugin p in d.SidePanelPlugins) { p.Init(); _closers.Add(p.Close); }
            }
            foreach (PluginDefinition d in definitions)
                foreach (WorkSpacePlugin w in d.WorkSpacePlugins) AddWorkSpace(w, definitions);
            _workspaces.SelectedIndexChanged += (s, e) => Shown((WorkSpacePlugin)_workspaces.SelectedTab.Tag);
            if (_workspaces.TabCount > 0) Load += (s, e) => Shown((WorkSpacePlugin)_workspaces.SelectedTab.Tag);
        }

        private void AddWorkSpace(WorkSpacePlugin workspace, List<PluginDefinition> definitions)
        {
            workspace.Init();
            _closers.Add(workspace.Close);
            // This host never shows the workspace's Notification text on the tab.
            var page = new TabPage(workspace.Name) { Tag = workspace, BackColor = BackColor };
            var views = new Panel { Dock = DockStyle.Fill };
            var side = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 320, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            page.Controls.Add(views);
            page.Controls.Add(side);
            page.Controls.Add(toolbar);

            foreach (PluginDefinition d in definitions)
            {
                foreach (WorkSpaceToolbarPlugin t in d.WorkSpaceToolbarPlugins)
                {
                    // Only the workspace id is checked here. The place definition's
                    // WorkSpaceStates list is ignored, so the button shows in every state, whereas
                    // the Smart Client shows a toolbar tool only in the states listed.
                    if (!t.WorkSpaceToolbarPlaceDefinition.WorkSpaceIds.Contains(workspace.Id)) continue;
                    WorkSpaceToolbarPluginInstance instance = t.GenerateWorkSpaceToolbarPluginInstance();
                    instance.Init(_window);
                    _closers.Add(instance.Close);
                    var button = new Button { Text = instance.Title ?? t.Name, AutoSize = true, ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
                    button.Click += (s, e) => instance.Activate();
                    toolbar.Controls.Add(button);
                }
                foreach (SidePanelPlugin p in d.SidePanelPlugins)
                {
                    // As with toolbars, a side panel matches on WorkSpaceId alone, and its
                    // WorkSpaceStates are ignored.
                    if (!p.SidePanelPlaceDefinitions.Any(place => place.WorkSpaceId == workspace.Id)) continue;
                    SidePanelUserControl control = p.GenerateUserControl();
                    control.Init();
                    _closers.Add(control.Close);
                    side.Controls.Add(new Label { Text = p.Name, ForeColor = Color.White, AutoSize = true });
                    side.Controls.Add(control);
                }
            }
            if (side.Controls.Count == 0) side.Visible = false;

            ViewAndLayoutItem layout = workspace.ViewAndLayoutItem;
            for (int i = 0; i < layout.Layout.Length; i++)
            {
                ViewItemPlugin plugin = layout.ViewItemPluginAt(i);
                if (plugin == null) continue;
                ViewItemUserControl control = plugin.GenerateViewItemManager().GenerateViewItemUserControl();
                control.Init();
                _closers.Add(control.Close);
                Rectangle cell = layout.Layout[i];
                views.Controls.Add(control);
                views.Resize += (s, e) => Place(control, cell, views.ClientSize);
                Place(control, cell, views.ClientSize);
            }
            _workspaces.TabPages.Add(page);
        }

        private static void Place(Control control, Rectangle cell, Size area)
        {
            int Scale(int v, int total) { return (int)((long)Math.Min(v, 1000) * total / 1000); }
            int right = cell.Right >= 999 ? area.Width : Scale(cell.Right, area.Width);
            int bottom = cell.Bottom >= 999 ? area.Height : Scale(cell.Bottom, area.Height);
            control.Bounds = Rectangle.FromLTRB(Scale(cell.Left, area.Width), Scale(cell.Top, area.Height), right, bottom);
        }

        private void Shown(WorkSpacePlugin workspace)
        {
            var shown = new Item(new FQID(null, Guid.Empty, workspace.Id, FolderType.No, Kind.View), workspace.Name);
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ShownWorkSpaceChangedIndication, shown));
            // The state sent is always Normal, because this host has no setup mode, so a plug-in
            // never receives Setup the way it would when a Smart Client user enters setup.
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.WorkSpaceStateChangedIndication, WorkSpaceState.Normal));
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.SelectedViewChangedIndication, workspace.ViewAndLayoutItem));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            for (int i = _closers.Count - 1; i >= 0; i--)
            {
                try { _closers[i](); }
                catch (Exception ex) { EnvironmentManager.Instance.Log(true, "SmartClient", "close failed", ex); }
            }
            base.OnFormClosed(e);
        }
    }
}
