/*
 * A side panel that gathers report conditions and raises ConditionsChangedNotify with a
 * ConditionsParam whenever any of them changes. The conditions are a report type, an entered or
 * exited statistic, a calendar date and a list of chosen cameras. Cameras are added through two
 * pop-up panels that share one spot inside CameraPanel: a checkbox list of server cameras with a
 * name search, and an area tree built through the configuration API client. Opening one pop-up
 * hides the other, and the bool state fields track which one is visible. m_lstSelectedCamera is
 * the shared selection. Confirming either pop-up first drops entries whose names are no longer on
 * the server, then merges the new cameras, rebuilds CameraTreeView and raises the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform.Login;
using NorteTia.Data;
using NorteTia.Tab;
using NorteTia.Resources;

namespace NorteTia.Conditions
{
    /// <summary>
    /// SC侧边Panel控件
    /// </summary>
    public class SCWorkSpaceSidePanelUserControl : SidePanelUserControl
    {
        #region 变量
        /// <summary>
        /// 报表创建类型面板的显示/隐藏状态
        /// </summary>
        private bool m_bReportTypePanelState = true;

        /// <summary>
        /// 服务器摄像机列表
        /// </summary>
        private List<Item> m_lstServerCamera = new List<Item>();

        /// <summary>
        /// 选择摄像机列表
        /// </summary>
        private List<Item> m_lstSelectedCamera = new List<Item>();

        /// <summary>
        /// 选择摄像机界面的显示/隐藏状态
        /// </summary>
        private bool m_bCameraListAreaState = false;

        /// <summary>
        /// 区域面板的显示/隐藏状态
        /// </summary>
        private bool m_bAreaState = false;

        /// <summary>
        /// 条件参数
        /// </summary>
        private ConditionsParam m_struConditionsParam = new ConditionsParam();

        /// <summary>
        /// 选择摄像机界面搜索字符串锁对象
        /// </summary>
        private object m_csSearchLock = new object();

        #endregion

        #region 控件
        /// <summary>
        /// Owns CameraImageList and ContextMenuStrip, which are created with it in
        /// InitializeComponent, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel ReportTypePanel;
        private System.Windows.Forms.MonthCalendar MonthCalendar;
        private System.Windows.Forms.Panel CameraPanel;
        private System.Windows.Forms.GroupBox TypeGroupBox;
        private System.Windows.Forms.ComboBox ReportTypeComboBox;
        private System.Windows.Forms.ComboBox StatisticsTypeComboBox;
        private System.Windows.Forms.Panel ConditionPanel;
        private System.Windows.Forms.GroupBox CameraGroupBox;
        /// <summary>
        /// Shows the confirmed selection as one flat node per m_lstSelectedCamera entry, with Text,
        /// Name and ToolTipText all set to the camera name.
        /// </summary>
        private System.Windows.Forms.TreeView CameraTreeView;
        private System.Windows.Forms.Button ClearListBtn;
        private System.Windows.Forms.Button SelectCameraBtn;
        private System.Windows.Forms.Button SelectedBtn;
        private System.Windows.Forms.Panel SelectCameraPanel;
        /// <summary>
        /// Shared by CameraTreeView and SelectAreaTreeView. AddItemToCameraTreeView adds one image
        /// per camera node, and ClearCameraTreeView empties it again.
        /// </summary>
        private System.Windows.Forms.ImageList CameraImageList;
        private System.Windows.Forms.ContextMenuStrip ContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem DeleteToolStripMenuItem;
        /// <summary>
        /// Flat checkbox list of server cameras not yet selected. Its nodes are rebuilt on each
        /// opening and on each search, and they are cleared when the panel hides.
        /// </summary>
        private System.Windows.Forms.TreeView SelectCameraTreeView;
        private System.Windows.Forms.TextBox SearchTextBox;
        private System.Windows.Forms.Button SelectAreaBtn;
        private System.Windows.Forms.Panel SelectAreaPanel;
        /// <summary>
        /// Holds camera groups whose Tags are ConfigurationItems. The area OK button reads only its
        /// single highlighted node, not any check state.
        /// </summary>
        private System.Windows.Forms.TreeView SelectAreaTreeView;
        private System.Windows.Forms.Button AreaOKBtn;
        #endregion

        #region API客户端
        /// <summary>
        /// API客户端
        /// </summary>
        private ConfigAPIClient.ConfigApiClient client = new ConfigAPIClient.ConfigApiClient();
        #endregion

        #region 摄像机列表个数最大值
        /// <summary>
        /// 摄像机列表个数最大值
        /// </summary>
        private const int m_iSelectedCamreaMaxNum = 20;
        #endregion

        /// <summary>
        /// SC侧边Panel控件构造函数
        /// </summary>
        public SCWorkSpaceSidePanelUserControl()
        {
            // Must run first, because every following line touches controls it creates.
            // HideTableTypePanel sets m_bReportTypePanelState to false, so the panel starts hidden
            // with CameraPanel docked at the top, despite the field initializer.
            this.InitializeComponent();

            // 隐藏报表类型操作面板
            this.HideTableTypePanel();

            // 隐藏选择摄像机界面
            this.HideSelectCameraArea();

            // 隐藏区域选择界面
            this.HideSelectAreaArea();

            // 设置按钮背景色
            this.StatisticsTypeComboBox.BackColor = Color.FromArgb(40, 40, 40);
            this.ReportTypeComboBox.BackColor = Color.FromArgb(40, 40, 40);

            // 设置选择摄像机界面背景色
            this.SearchTextBox.BackColor = Color.DarkGray;
            this.SelectCameraPanel.BackColor = Color.DarkGray;
            this.SelectCameraTreeView.BackColor = Color.DarkGray;

            // 设置右键菜单样式
            this.ContextMenuStrip.Items[0].BackColor = Color.FromArgb(40, 40, 40);

            // 获取平台用户登录信息
            LoginSettings loginSettings = VideoOS.Platform.Login.LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite);
            // The configuration client is pointed at the master site's host and port and uses the
            // current login's user name and password. The area tree and GetAreaCameras query
            // through this client.
            client.ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname; ;
            client.Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport;
            client.BasicUser = loginSettings.IsBasicUser;
            client.Username = EnvironmentManager.Instance.LoginNetworkCredential.UserName;
            client.Password = EnvironmentManager.Instance.LoginNetworkCredential.Password;
            // Called after every connection property above is set, so the client starts with the
            // full settings.
            client.Initialize();
        }


        /// <summary>
        /// 处理切换选项卡事件
        /// </summary>
        /// <param name="enumCurTab">当前选项卡</param>
        public void fnHandleTabChangedEvent(NorteTiaWorkSpaceToolbarPluginInstance.CurrentTab enumCurTab)
        {
            // On the realtime tab the type panel is hidden and the camera panel moves to the top. On
            // the history tab the panel is shown. The state flag keeps repeated tab events from
            // re-toggling it.
            if (NorteTiaWorkSpaceToolbarPluginInstance.CurrentTab.Realtime == enumCurTab)
            {
                if (this.m_bReportTypePanelState)
                {
                    // 隐藏报表类型操作面板
                    this.HideTableTypePanel();
                    // Both pop-ups are hidden on a real tab switch, which also clears their trees
                    // and drops any unconfirmed checks. m_lstSelectedCamera is kept.
                    this.HideSelectCameraArea();
                    this.HideSelectAreaArea();
                }
            }
            else
            {
                if (!this.m_bReportTypePanelState)
                {
                    // 显示报表类型操作面板
                    this.ShowTableTypePanel();
                    // Runs only when the panel was hidden. A repeated history-tab event leaves
                    // open pop-ups as they are.
                    this.HideSelectCameraArea();
                    this.HideSelectAreaArea();
                }
            }

        }

        /// <summary>
        /// 隐藏报表创建类型操作面板
        /// </summary>
        private void HideTableTypePanel()
        {
            // Docking CameraPanel to the top moves the camera controls into the space the hidden
            // type panel leaves.
            this.ReportTypePanel.Hide();
            this.CameraPanel.Dock = DockStyle.Top;
            this.m_bReportTypePanelState = false;
        }


        /// <summary>
        /// 显示报表创建类型操作面板
        /// </summary>
        private void ShowTableTypePanel()
        {
            this.ReportTypePanel.Show();
            // With the type panel back, CameraPanel is docked to the bottom below it.
            this.CameraPanel.Dock = DockStyle.Bottom;
            this.m_bReportTypePanelState = true;
        }

        /// <summary>
        /// 统计类型下拉列表选项改变事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 条件发生变化
            this.ConditionsParamChanged();

        }

        /// <summary>
        /// 报表类型下拉列表选项改变事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TableTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 条件发生变化
            this.ConditionsParamChanged();

        }

        /// <summary>
        /// 日期控件日期改变事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MonthCalendar_DateChanged(object sender, DateRangeEventArgs e)
        {
            // 条件发生变化
            this.ConditionsParamChanged();

        }

        /// <summary>
        /// 选择摄像机按钮单击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectCameraBtn_Click(object sender, EventArgs e)
        {
            // A second click on the Camera button closes the pop-up it opened.
            if (this.m_bCameraListAreaState)
            {
                this.HideSelectCameraArea();
            }
            else
            {
                // The area pop-up sits at the same location (5,16) in CameraPanel, so it is hidden
                // before the camera list is shown.
                this.HideSelectAreaArea();
                // Refreshing first means the list reflects the server's current cameras.
                // AddItemToSelectCameraTreeView reads m_lstServerCamera.
                this.UpdateMilestoneServerCameraList();
                this.AddItemToSelectCameraTreeView();
                // Shown last because ShowSelectCameraArea resets the search text. The resulting
                // TextChanged leaves the freshly built list in place.
                this.ShowSelectCameraArea();
            }
        }

        /// <summary>
        /// 选择区域按钮单击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAreaBtn_Click(object sender, EventArgs e)
        {
            // Toggles like the Camera button. The area pop-up closes on a second click.
            if (this.m_bAreaState)
            {
                this.HideSelectAreaArea();
            }
            else
            {
                this.HideSelectCameraArea();
                // The server list is needed later, because GetSelectedAreaCameraItemList maps
                // configuration items to server Items by display name.
                this.UpdateMilestoneServerCameraList();
                this.AddItemToSelectAreaTreeView();
                this.ShowSelectAreaArea();
            }
        }

        /// <summary>
        /// OK按钮单击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AreaOKBtn_Click(object sender, EventArgs e)
        {
            // 去除已经选择，但是现在已经删除的摄像机 
            for (int i = this.m_lstSelectedCamera.Count - 1; i >= 0; i--)
            {
                // The loop runs from the end so that RemoveAt does not shift entries not yet
                // visited. For example, with selected [A,B,C] and server [A,C], index 2 (C) stays,
                // index 1 (B) is removed, and index 0 (A) stays. Matching is by Name only.
                Item selectedItem = this.m_lstSelectedCamera[i];
                if (!this.m_lstServerCamera.Exists(s => s.Name == selectedItem.Name))
                {
                    this.m_lstSelectedCamera.RemoveAt(i);
                }
            }

            // 添加区域下级摄像机 
            List<Item> areaItemList = this.GetSelectedAreaCameraItemList();
            // Area cameras are de-duplicated against the selection by FQID. A camera reached
            // through two nested groups, or one already chosen, is therefore added once.
            foreach (Item areaItem in areaItemList)
            {
                bool bIsExists = false;
                foreach (Item selectedItem in this.m_lstSelectedCamera)
                {
                    if (areaItem.FQID.Equals(selectedItem.FQID))
                    {
                        bIsExists = true;
                    }
                }

                if (!bIsExists)
                {
                    this.m_lstSelectedCamera.Add(areaItem);
                }
            }
            // The tree is cleared and rebuilt from the list rather than patched, so CameraTreeView
            // mirrors m_lstSelectedCamera in order.
            this.ClearCameraTreeView();

            //重新刷新TreeView
            this.AddItemToCameraTreeView();


            // Must follow GetSelectedAreaCameraItemList, because hiding clears SelectAreaTreeView
            // and its SelectedNode.
            this.HideSelectAreaArea();

            // 条件发生变化
            this.ConditionsParamChanged();
        }



        /// <summary>
        /// 清除列表按钮单击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearListBtn_Click(object sender, EventArgs e)
        {
            // The event is still raised, carrying an empty camera list.
            this.ClearCameraTreeView();
            this.m_lstSelectedCamera.Clear();

            // 条件发生变化
            this.ConditionsParamChanged();
        }

        /// <summary>
        /// 清除摄像机列表树图
        /// </summary>
        private void ClearCameraTreeView()
        {
            // AddItemToCameraTreeView adds one image per node. Clearing the images here keeps the
            // list from growing on every rebuild.
            this.CameraImageList.Images.Clear();
            this.CameraTreeView.Nodes.Clear();
        }

        /// <summary>
        /// 确定按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedBtn_Click(object sender, EventArgs e)
        {
            // 去除已经选择，但是现在已经删除的摄像机 
            for (int i = this.m_lstSelectedCamera.Count - 1; i >= 0; i--)
            {
                // Same name-based pruning from the end as in AreaOKBtn_Click.
                Item selectedItem = this.m_lstSelectedCamera[i];
                if (!this.m_lstServerCamera.Exists(s => s.Name == selectedItem.Name))
                {
                    this.m_lstSelectedCamera.RemoveAt(i);
                }
            }

            // 添加勾选摄像机 
            List<Item> checkedItemList = this.GetSelectedCameraItemList();
            // AddRange without a duplicate check relies on the pop-up listing only cameras whose
            // names are not already selected. The checked nodes are read here, before
            // HideSelectCameraArea clears the tree.
            this.m_lstSelectedCamera.AddRange(checkedItemList);
            this.ClearCameraTreeView();

            //重新刷新TreeView
            this.AddItemToCameraTreeView();

            // Closing the pop-up discards its nodes, so the next opening rebuilds from fresh
            // server data.
            this.HideSelectCameraArea();

            // 条件发生变化
            this.ConditionsParamChanged();
        }

        /// <summary>
        /// 隐藏摄像机列表界面
        /// </summary>
        private void HideSelectCameraArea()
        {
            // Because the nodes are cleared on every hide, checks are never carried over between
            // openings.
            this.SelectCameraTreeView.Nodes.Clear();
            this.SelectCameraPanel.Hide();
            this.m_bCameraListAreaState = false;
        }

        /// <summary>
        /// 隐藏区域选择界面
        /// </summary>
        private void HideSelectAreaArea()
        {
            this.SelectAreaTreeView.Nodes.Clear();
            this.SelectAreaPanel.Hide();
            this.m_bAreaState = false;
        }

        /// <summary>
        /// 显示摄像机列表界面
        /// </summary>
        private void ShowSelectCameraArea()
        {
            // Setting this text raises TextChanged, which leaves the placeholder unsearched, so the
            // list AddItemToSelectCameraTreeView just built stays.
            this.SearchTextBox.Text = "Search cameras...";
            // Visibility follows the text reset, so the placeholder is already in the box when the
            // panel appears.
            this.SelectCameraPanel.Show();
            this.m_bCameraListAreaState = true;
        }

        /// <summary>
        /// 显示区域选择界面
        /// </summary>
        private void ShowSelectAreaArea()
        {
            // The area tree has already been filled by AddItemToSelectAreaTreeView before this
            // call.
            this.SelectAreaPanel.Show();
            this.m_bAreaState = true;
        }

        /// <summary>
        /// 添加子项到树列表中
        /// </summary>
        private void AddItemToCameraTreeView()
        {
            this.CameraTreeView.ImageList = CameraImageList;
            this.CameraTreeView.BeginUpdate();
            // One image is added per camera node. ToolTipText carries the name that
            // DeleteToolStripMenuItem_Click later uses for its lookup.
            foreach (Item item in m_lstSelectedCamera)
            {
                this.CameraImageList.Images.Add(NorteTia.Resources.Resource.icontree_camera);
                TreeNode node = new TreeNode();
                node.ToolTipText = item.Name;
                node.Text = item.Name;
                node.Name = item.Name;
                this.CameraTreeView.Nodes.Add(node);
            }
            this.CameraTreeView.EndUpdate();
        }

        /// <summary>
        /// 添加摄像机名称到选择摄像机树形控件
        /// </summary>
        private void AddItemToSelectCameraTreeView()
        {
            // 如果当前中没有服务器摄像机，则直接返回
            if (this.m_lstServerCamera.Count == 0)
                return;

            // 选择中的摄像机没有的服务器中摄像机
            List<Item> needListItemList = new List<Item>();
            // Lists only server cameras whose names are not already selected. For example, server
            // [A,B,C] with selected [B] gives nodes A and C.
            foreach (Item serverItem in this.m_lstServerCamera)
            {
                if (!this.m_lstSelectedCamera.Exists(s => s.Name == serverItem.Name))
                {
                    needListItemList.Add(serverItem);
                }
            }

            this.SelectCameraTreeView.BeginUpdate();
            foreach (Item item in needListItemList)
            {
                TreeNode node = new TreeNode();
                node.Text = item.Name;
                node.Name = item.Name;
                // FindAllCameraTreeNodes collects only nodes tagged NodeType.Camera. An untagged
                // node would never count as checked.
                node.Tag = NodeType.Camera;
                this.SelectCameraTreeView.Nodes.Add(node);
            }
            this.SelectCameraTreeView.EndUpdate();
        }

        /// <summary>
        /// 添加树形简要到选择区域树列表中
        /// </summary>
        private void AddItemToSelectAreaTreeView()
        {
            // 绑定TreeView图标
            this.SelectAreaTreeView.ImageList = this.CameraImageList;
            // Adds one image each time the area pop-up opens. ClearCameraTreeView later clears it
            // together with the camera images.
            this.CameraImageList.Images.Add(NorteTia.Resources.Resource.icontree_camera);

            // 查询服务器摄像机
            ConfigurationItem[] cameraGroupFolderItems = client.GetChildItems("/CameraGroupFolder");
            // Only children of the root "/CameraGroupFolder" whose ItemType is "CameraGroup"
            // become top-level nodes. The Tag keeps the ConfigurationItem so that
            // GetSelectedAreaCameraItemList can cast it back.
            foreach (ConfigurationItem item in cameraGroupFolderItems)
            {
                if ("CameraGroup" == item.ItemType)
                {
                    // Add root
                    TreeNode node = new TreeNode();
                    node.Text = item.DisplayName;
                    node.Name = item.DisplayName;
                    node.Tag = item;

                    // The subtree is filled before the node is attached, so the tree receives each
                    // group complete.
                    this.AddChildren(item, node);
                    this.SelectAreaTreeView.Nodes.Add(node);
                }
            }
        }

        /// <summary>
        /// 添加下级节点的递归调用函数
        /// </summary>
        /// <param name="parentItem">父节点</param>
        /// <param name="node">父节点树图节点</param>
        private void AddChildren(ConfigurationItem parentItem, TreeNode node)
        {
            //获取下一级的节点
            ConfigurationItem[] items = client.GetChildItems(parentItem.Path);
            // Each child of a group is checked by ItemType. A "CameraGroupFolder" holds nested
            // groups, and each one is turned into a node and walked recursively. Every level costs
            // one GetChildItems call per node, plus one per folder found.
            foreach (ConfigurationItem item in items)
            {
                // 区域文件夹节点
                if ("CameraGroupFolder" == item.ItemType)
                {
                    // The folder's children are the nested groups. Each gets a node tagged with
                    // its ConfigurationItem, which is filled recursively before being attached
                    // under the parent node.
                    ConfigurationItem[] childrenItems = client.GetChildItems(item.Path);
                    foreach (ConfigurationItem childrenItem in childrenItems)
                    {
                        TreeNode childrenNode = new TreeNode();
                        childrenNode.Text = childrenItem.DisplayName;
                        childrenNode.Name = childrenItem.DisplayName;
                        childrenNode.Tag = childrenItem;

                        //递归调用
                        this.AddChildren(childrenItem, childrenNode);
                        node.Nodes.Add(childrenNode);
                    }
                }

                // 摄像头文件夹节点
                if ("CameraFolder" == item.ItemType)
                {
                    ConfigurationItem[] childrenItems = client.GetChildItems(item.Path);
                    foreach (ConfigurationItem childrenItem in childrenItems)
                    {
                        TreeNode childrenNode = new TreeNode();
                        childrenNode.Text = childrenItem.DisplayName;
                        childrenNode.Name = childrenItem.DisplayName;
                        childrenNode.Tag = childrenItem;
                    }
                }
            }
        }

        /// <summary>
        /// 摄像机列表上按键按下事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            // Only right clicks are handled. The node under the cursor becomes SelectedNode, which
            // the Delete item acts on.
            if (MouseButtons.Right == e.Button)
            {
                Point point = new Point(e.X, e.Y);
                TreeNode node = this.CameraTreeView.GetNodeAt(point);
                if (null != node)
                {
                    // The shared menu is attached at click time, so only nodes that have been
                    // right-clicked carry it.
                    node.ContextMenuStrip = this.ContextMenuStrip;
                    this.CameraTreeView.SelectedNode = node;
                }
            }
        }

        /// <summary>
        /// 摄像机列表右键菜单删除单击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The camera is found by ToolTipText, which holds its name. Find returns the first
            // name match, and Remove takes out that one entry. The event is raised even when no
            // node is selected.
            if (null != this.CameraTreeView.SelectedNode)
            {
                Item selectedItem = this.m_lstSelectedCamera.Find(s => s.Name == CameraTreeView.SelectedNode.ToolTipText);
                this.m_lstSelectedCamera.Remove(selectedItem);
                this.CameraTreeView.SelectedNode.Remove();
            }

            // 条件发生变化
            this.ConditionsParamChanged();
        }

        /// <summary>
        /// Unknown is the action for Checked set from code, including CheckAllChildNodes and the
        /// parent update below. Skipping those events stops the cascade from re-entering itself.
        /// </summary>
        private void SelectCameraTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // The tree is disabled while the cascade runs, which blocks user clicks until it is
            // re-enabled at the end.
            this.SelectCameraTreeView.Enabled = false;
            if (TreeViewAction.Unknown != e.Action)
            {
                this.CheckAllChildNodes(e.Node, e.Node.Checked);

                bool bAllChecked = true;

                // The nodes built in this file are all roots, so a parent exists only for nested
                // nodes.
                if (e.Node.Parent != null)
                {
                    for (int i = 0; i < e.Node.Parent.Nodes.Count; i++)
                    {
                        if (!e.Node.Parent.Nodes[i].Checked)
                        {
                            bAllChecked = false;
                        }
                    }
                    // The parent is checked only if every sibling, this node included, is checked.
                    // For example, children [on, off] leave it unchecked. Setting it raises
                    // AfterCheck with Unknown, so nothing cascades back down.
                    e.Node.Parent.Checked = bAllChecked;
                }
            }
            this.SelectCameraTreeView.Enabled = true;
        }

        /// <summary>
        /// Each Checked assignment raises AfterCheck with action Unknown, which the handler above
        /// ignores.
        /// </summary>
        private void CheckAllChildNodes(TreeNode treeNode, bool bNodeChecked)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = bNodeChecked;
                if (node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(node, bNodeChecked);
                }
            }
        }

        /// <summary>
        /// 获取所有可选的摄像机
        /// </summary>
        private void UpdateMilestoneServerCameraList()
        {
            // Clear empties the old list object before the field is replaced by the list that
            // GetCameras returns.
            this.m_lstServerCamera.Clear();
            this.m_lstServerCamera = MilestoneDataInteraction.GetInstance().GetCameras();
        }

        /// <summary>
        /// 获取所有所有选中状态的摄像机
        /// </summary>
        /// <returns></returns>
        private List<Item> GetSelectedCameraItemList()
        {
            List<Item> checkedItemList = new List<Item>();
            List<TreeNode> nodeList = this.GetSelectedCameraTreeNodeList();

            foreach (TreeNode node in nodeList)
            {
                // Checked nodes are mapped back to server Items by node Name. A checked name that
                // is no longer on the server is dropped.
                Item checkedItem = this.m_lstServerCamera.Find(s => s.Name == node.Name);
                if (null != checkedItem)
                {
                    checkedItemList.Add(checkedItem);
                }
            }

            return checkedItemList;
        }

        /// <summary>
        /// 获取所有区域下的所有摄像机
        /// </summary>
        /// <returns></returns>
        private List<Item> GetSelectedAreaCameraItemList()
        {
            List<ConfigurationItem> configItemList = new List<ConfigurationItem>();
            List<Item> checkedItemList = new List<Item>();

            // Only the highlighted node counts. With nothing highlighted, the result is an empty
            // list and no cameras are added.
            TreeNode selectedNode = this.SelectAreaTreeView.SelectedNode;
            if (null != selectedNode)
            {
                this.GetAreaCameras((ConfigurationItem)selectedNode.Tag, configItemList);
                foreach (ConfigurationItem item in configItemList)
                {
                    // Configuration items are matched to server Items by DisplayName equal to
                    // Name. Unmatched items are skipped. Duplicates from nested groups can pass
                    // here, and AreaOKBtn_Click removes them by FQID.
                    if (this.m_lstServerCamera.Exists(s => s.Name == item.DisplayName))
                    {
                        checkedItemList.Add(this.m_lstServerCamera.Find(s => s.Name == item.DisplayName));
                    }
                }
            }
            return checkedItemList;
        }

        /// <summary>
        /// 递归调用获取子节点
        /// </summary>
        /// <param name="parentItem">子节点的父节点</param>
        /// <param name="cameraList">存储子节点的列表</param>
        private void GetAreaCameras(ConfigurationItem parentItem, List<ConfigurationItem> cameraList)
        {
            //获取下一级的节点
            ConfigurationItem[] items = client.GetChildItems(parentItem.Path);
            // Nested groups are entered through their "CameraGroupFolder", and the items of each
            // "CameraFolder" are collected. For example, group G with cameras [C1,C2] and nested
            // group H with [C3] yields C1, C2 and C3.
            foreach (ConfigurationItem item in items)
            {
                // 区域文件夹节点
                if ("CameraGroupFolder" == item.ItemType)
                {
                    ConfigurationItem[] childrenItems = client.GetChildItems(item.Path);
                    foreach (ConfigurationItem childrenItem in childrenItems)
                    {
                        //递归调用
                        this.GetAreaCameras(childrenItem, cameraList);
                    }
                }

                // 摄像头文件夹节点
                if ("CameraFolder" == item.ItemType)
                {
                    ConfigurationItem[] childrenItems = client.GetChildItems(item.Path);
                    foreach (ConfigurationItem childrenItem in childrenItems)
                    {
                        cameraList.Add(childrenItem);
                    }
                }
            }
        }

        /// <summary>
        /// 获取所有所有选中状态的摄像机节点
        /// </summary>
        /// <returns></returns>
        private List<TreeNode> GetSelectedCameraTreeNodeList()
        {
            // Each root is searched on its own, and the results are concatenated in root order.
            List<TreeNode> nodeList = new List<TreeNode>();

            foreach (TreeNode rootNode in this.SelectCameraTreeView.Nodes)
            {
                List<TreeNode> result = this.FindAllCameraTreeNodes(rootNode);
                if (null != result && result.Count > 0)
                {
                    nodeList.AddRange(result);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// 递归获取所有摄像机
        /// </summary>
        /// <param name="treeNode"></param>
        /// <returns></returns>
        private List<TreeNode> FindAllCameraTreeNodes(TreeNode treeNode)
        {
            // Collects checked nodes tagged Camera from this node and below. In the flat camera
            // list each root has no children, so a call returns at most the root itself.
            List<TreeNode> nodeList = new List<TreeNode>();

            // 添加根节点
            if (null != treeNode.Tag && (NodeType)treeNode.Tag == NodeType.Camera && treeNode.Checked)
            {
                nodeList.Add(treeNode);
            }

            if (treeNode.Nodes.Count > 0)
            {
                foreach (TreeNode subTreeNode in treeNode.Nodes)
                {
                    if (null != subTreeNode.Tag && (NodeType)subTreeNode.Tag == NodeType.Camera && subTreeNode.Checked)
                    {
                        nodeList.Add(subTreeNode);
                    }

                    if (subTreeNode.Nodes.Count > 0)
                    {
                        List<TreeNode> result = this.FindAllCameraTreeNodes(subTreeNode);
                        if (null != result && result.Count > 0)
                        {
                            nodeList.AddRange(result);
                        }
                    }
                }
            }

            return nodeList;
        }


        /// <summary>
        /// 条件变化处理
        /// </summary>
        private void ConditionsParamChanged()
        {
            // The parameters are refreshed before the event is raised, so handlers see the current
            // control values.
            this.UpdateConditionsParam();

            this.OnAlarm();
        }

        /// <summary>
        /// 更新条件参数
        /// </summary>
        private void UpdateConditionsParam()
        {
            // The indices follow the item order: 0 Daily, 1 Weekly, 2 Monthly, 3 Annual. Any other
            // index, such as -1 when nothing is selected, keeps the previous value, which starts
            // as Day, the struct's default.
            int reportTypeIndex = this.ReportTypeComboBox.SelectedIndex;
            switch (reportTypeIndex)
            {
                case 0:
                    this.m_struConditionsParam.enumReportType = ReportType.Day;
                    break;
                case 1:
                    this.m_struConditionsParam.enumReportType = ReportType.Week;
                    break;
                case 2:
                    this.m_struConditionsParam.enumReportType = ReportType.Month;
                    break;
                case 3:
                    this.m_struConditionsParam.enumReportType = ReportType.Year;
                    break;
                default:
                    break;
            }

            // Index 0 is Entered and 1 is Exited. Any other index keeps the previous value, which
            // starts as Enter.
            int actionTypeIndex = this.StatisticsTypeComboBox.SelectedIndex;
            switch (actionTypeIndex)
            {
                case 0:
                    this.m_struConditionsParam.enumActionType = SCWorkSpaceSidePanelUserControl.ActionType.Enter;
                    break;
                case 1:
                    this.m_struConditionsParam.enumActionType = SCWorkSpaceSidePanelUserControl.ActionType.Exit;
                    break;
                default:
                    break;
            }

            // SelectionStart is the first day of the calendar's selected range.
            this.m_struConditionsParam.struTime = this.MonthCalendar.SelectionStart;
            // Only the reference is copied, so a ConditionsParam already handed out sees later
            // changes to the selection list.
            this.m_struConditionsParam.lstSelectedCamera = this.m_lstSelectedCamera;
        }

        /// <summary>
        /// 搜索字符串变化事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            lock (m_csSearchLock)
            {
                // With no server cameras loaded, or the placeholder in the box, the tree is left as
                // it is; the placeholder is no search.
                if (this.m_lstServerCamera.Count == 0 || this.SearchTextBox.Text == "Search cameras...")
                    return;
                // Checked cameras are read before the tree is cleared, so their checks can be
                // restored on nodes that still match.
                List<Item> checkedItem = GetSelectedCameraItemList();
                string strKeyWord = this.SearchTextBox.Text;
                List<Item> lstDataSource = new List<Item>();
                // Already selected names are left out, the same filter as
                // AddItemToSelectCameraTreeView.
                foreach (Item itemCamera in this.m_lstServerCamera)
                {
                    if (!m_lstSelectedCamera.Exists(s => s.Name == itemCamera.Name))
                    {
                        lstDataSource.Add(itemCamera);
                    }
                }

                List<Item> lstSeachDataSource = new List<Item>();
                foreach (Item item in lstDataSource)
                {
                    // IndexOf with a string argument is a case-sensitive, culture-sensitive
                    // search. "Door" matches "Front Door" at index 6 but not "front door". An
                    // empty keyword returns 0, so every unselected camera is listed.
                    int index = item.Name.IndexOf(strKeyWord);
                    if (index >= 0)
                    {
                        lstSeachDataSource.Add(item);
                    }
                }

                // The nodes are cleared before BeginUpdate, and the filtered list replaces them.
                this.SelectCameraTreeView.Nodes.Clear();
                this.SelectCameraTreeView.BeginUpdate();
                foreach (Item item in lstSeachDataSource)
                {
                    TreeNode node = new TreeNode();
                    node.Text = item.Name;
                    node.Name = item.Name;
                    node.Tag = NodeType.Camera;
                    // The check is restored by name. For example, if "Gate" was checked before
                    // typing and still matches, it reappears checked.
                    foreach (Item checkedCamera in checkedItem)
                    {
                        if (checkedCamera.Name == item.Name)
                        {
                            node.Checked = true;
                        }
                    }

                    this.SelectCameraTreeView.Nodes.Add(node);
                }
                this.SelectCameraTreeView.EndUpdate();
            }
        }

        /// <summary>
        /// 搜索关键字文本框输入框单击事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Clearing the placeholder raises TextChanged with an empty string, which lists every
            // unselected camera.
            if (this.SearchTextBox.Text == "Search cameras...")
            {
                this.SearchTextBox.Text = "";
            }
        }


        #region  事件
        // 条件变化定义委托
        public delegate void ConditionsChangedAlarmEvent(ConditionsParam struParam);

        /// <summary>
        /// 条件报警事件
        /// </summary>
        public event ConditionsChangedAlarmEvent ConditionsChangedNotify;
        #endregion

        #region 触发事件
        /// <summary>
        /// 条件变化时触发条件报警触发事件
        /// </summary>
        private void OnAlarm()
        {
            if (this.ConditionsChangedNotify != null)// 若未添加条件报警事件处理函数，则不触发条件报警事件
            {
                // Handlers receive a copy of the struct. Its camera list is still the same
                // instance as m_lstSelectedCamera.
                this.ConditionsChangedNotify(m_struConditionsParam);
            }
        }
        #endregion

        /// <summary>
        /// Disposing components also frees CameraImageList and ContextMenuStrip, which were created
        /// with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 界面布局
        /// <summary>
        /// 初始化界面控件
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ReportTypePanel = new System.Windows.Forms.Panel();
            this.TypeGroupBox = new System.Windows.Forms.GroupBox();
            this.ReportTypeComboBox = new System.Windows.Forms.ComboBox();
            this.StatisticsTypeComboBox = new System.Windows.Forms.ComboBox();
            this.MonthCalendar = new System.Windows.Forms.MonthCalendar();
            this.CameraPanel = new System.Windows.Forms.Panel();
            this.SelectAreaPanel = new System.Windows.Forms.Panel();
            this.SelectAreaTreeView = new System.Windows.Forms.TreeView();
            this.AreaOKBtn = new System.Windows.Forms.Button();
            this.SelectCameraPanel = new System.Windows.Forms.Panel();
            this.SearchTextBox = new System.Windows.Forms.TextBox();
            this.SelectCameraTreeView = new System.Windows.Forms.TreeView();
            this.SelectedBtn = new System.Windows.Forms.Button();
            this.CameraGroupBox = new System.Windows.Forms.GroupBox();
            this.SelectAreaBtn = new System.Windows.Forms.Button();
            this.CameraTreeView = new System.Windows.Forms.TreeView();
            this.ClearListBtn = new System.Windows.Forms.Button();
            this.SelectCameraBtn = new System.Windows.Forms.Button();
            this.ConditionPanel = new System.Windows.Forms.Panel();
            this.CameraImageList = new System.Windows.Forms.ImageList(this.components);
            this.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ReportTypePanel.SuspendLayout();
            this.TypeGroupBox.SuspendLayout();
            this.CameraPanel.SuspendLayout();
            this.SelectAreaPanel.SuspendLayout();
            this.SelectCameraPanel.SuspendLayout();
            this.CameraGroupBox.SuspendLayout();
            this.ConditionPanel.SuspendLayout();
            this.ContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ReportTypePanel
            // 
            this.ReportTypePanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ReportTypePanel.Controls.Add(this.TypeGroupBox);
            this.ReportTypePanel.Location = new System.Drawing.Point(3, 3);
            this.ReportTypePanel.Name = "ReportTypePanel";
            this.ReportTypePanel.Size = new System.Drawing.Size(278, 270);
            this.ReportTypePanel.TabIndex = 0;
            // 
            // TypeGroupBox
            // 
            this.TypeGroupBox.BackColor = System.Drawing.SystemColors.Control;
            this.TypeGroupBox.Controls.Add(this.ReportTypeComboBox);
            this.TypeGroupBox.Controls.Add(this.StatisticsTypeComboBox);
            this.TypeGroupBox.Controls.Add(this.MonthCalendar);
            this.TypeGroupBox.Location = new System.Drawing.Point(0, 2);
            this.TypeGroupBox.Name = "TypeGroupBox";
            this.TypeGroupBox.Size = new System.Drawing.Size(257, 262);
            this.TypeGroupBox.TabIndex = 3;
            this.TypeGroupBox.TabStop = false;
            this.TypeGroupBox.Text = "Report Type";
            // 
            // ReportTypeComboBox
            // 
            this.ReportTypeComboBox.FormattingEnabled = true;
            this.ReportTypeComboBox.Items.AddRange(new object[] {
            "Daily Report",
            "Weekly Report",
            "Monthly Report",
            "Annual Report"});
            this.ReportTypeComboBox.Location = new System.Drawing.Point(24, 47);
            this.ReportTypeComboBox.Name = "ReportTypeComboBox";
            this.ReportTypeComboBox.Size = new System.Drawing.Size(183, 20);
            this.ReportTypeComboBox.TabIndex = 4;
            this.ReportTypeComboBox.Text = "Daily Report";
            this.ReportTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TableTypeComboBox_SelectedIndexChanged);
            // 
            // StatisticsTypeComboBox
            // 
            this.StatisticsTypeComboBox.FormattingEnabled = true;
            this.StatisticsTypeComboBox.Items.AddRange(new object[] {
            "People Entered Statistics",
            "People Exited Statistics"});
            this.StatisticsTypeComboBox.Location = new System.Drawing.Point(24, 18);
            this.StatisticsTypeComboBox.Name = "StatisticsTypeComboBox";
            this.StatisticsTypeComboBox.Size = new System.Drawing.Size(183, 20);
            this.StatisticsTypeComboBox.TabIndex = 3;
            this.StatisticsTypeComboBox.Text = "People Entered Statistics";
            this.StatisticsTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.ActionTypeComboBox_SelectedIndexChanged);
            // 
            // MonthCalendar
            // 
            this.MonthCalendar.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.MonthCalendar.Location = new System.Drawing.Point(24, 75);
            this.MonthCalendar.Name = "MonthCalendar";
            this.MonthCalendar.TabIndex = 2;
            this.MonthCalendar.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.MonthCalendar_DateChanged);
            // 
            // CameraPanel
            // 
            this.CameraPanel.Controls.Add(this.SelectAreaPanel);
            this.CameraPanel.Controls.Add(this.SelectCameraPanel);
            this.CameraPanel.Controls.Add(this.CameraGroupBox);
            this.CameraPanel.Location = new System.Drawing.Point(3, 279);
            this.CameraPanel.Name = "CameraPanel";
            this.CameraPanel.Size = new System.Drawing.Size(278, 334);
            this.CameraPanel.TabIndex = 1;
            // 
            // SelectAreaPanel
            // 
            this.SelectAreaPanel.BackColor = System.Drawing.Color.DarkGray;
            this.SelectAreaPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SelectAreaPanel.Controls.Add(this.SelectAreaTreeView);
            this.SelectAreaPanel.Controls.Add(this.AreaOKBtn);
            this.SelectAreaPanel.Location = new System.Drawing.Point(5, 16);
            this.SelectAreaPanel.Name = "SelectAreaPanel";
            this.SelectAreaPanel.Size = new System.Drawing.Size(247, 277);
            this.SelectAreaPanel.TabIndex = 6;
            // 
            // SelectAreaTreeView
            // 
            this.SelectAreaTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SelectAreaTreeView.Location = new System.Drawing.Point(3, 4);
            this.SelectAreaTreeView.Name = "SelectAreaTreeView";
            this.SelectAreaTreeView.ShowNodeToolTips = true;
            this.SelectAreaTreeView.ShowPlusMinus = false;
            this.SelectAreaTreeView.ShowRootLines = false;
            this.SelectAreaTreeView.Size = new System.Drawing.Size(239, 245);
            this.SelectAreaTreeView.TabIndex = 4;
            // 
            // AreaOKBtn
            // 
            this.AreaOKBtn.Location = new System.Drawing.Point(198, 252);
            this.AreaOKBtn.Name = "AreaOKBtn";
            this.AreaOKBtn.Size = new System.Drawing.Size(46, 23);
            this.AreaOKBtn.TabIndex = 1;
            this.AreaOKBtn.Text = "OK";
            this.AreaOKBtn.UseVisualStyleBackColor = true;
            this.AreaOKBtn.Click += new System.EventHandler(this.AreaOKBtn_Click);
            // 
            // SelectCameraPanel
            // 
            this.SelectCameraPanel.BackColor = System.Drawing.Color.DarkGray;
            this.SelectCameraPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SelectCameraPanel.Controls.Add(this.SearchTextBox);
            this.SelectCameraPanel.Controls.Add(this.SelectCameraTreeView);
            this.SelectCameraPanel.Controls.Add(this.SelectedBtn);
            this.SelectCameraPanel.Location = new System.Drawing.Point(5, 16);
            this.SelectCameraPanel.Name = "SelectCameraPanel";
            this.SelectCameraPanel.Size = new System.Drawing.Size(247, 277);
            this.SelectCameraPanel.TabIndex = 5;
            // 
            // SearchTextBox
            // 
            this.SearchTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.SearchTextBox.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            this.SearchTextBox.Location = new System.Drawing.Point(3, 0);
            this.SearchTextBox.Name = "SearchTextBox";
            this.SearchTextBox.Size = new System.Drawing.Size(239, 21);
            this.SearchTextBox.TabIndex = 5;
            this.SearchTextBox.Text = "Search cameras...";
            this.SearchTextBox.TextChanged += new System.EventHandler(this.SearchTextBox_TextChanged);
            this.SearchTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SearchTextBox_MouseDown);
            // 
            // SelectCameraTreeView
            // 
            this.SelectCameraTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SelectCameraTreeView.CheckBoxes = true;
            this.SelectCameraTreeView.Location = new System.Drawing.Point(3, 27);
            this.SelectCameraTreeView.Name = "SelectCameraTreeView";
            this.SelectCameraTreeView.ShowLines = false;
            this.SelectCameraTreeView.ShowNodeToolTips = true;
            this.SelectCameraTreeView.ShowPlusMinus = false;
            this.SelectCameraTreeView.ShowRootLines = false;
            this.SelectCameraTreeView.Size = new System.Drawing.Size(239, 222);
            this.SelectCameraTreeView.TabIndex = 4;
            this.SelectCameraTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.SelectCameraTreeView_AfterCheck);
            // 
            // SelectedBtn
            // 
            this.SelectedBtn.Location = new System.Drawing.Point(198, 252);
            this.SelectedBtn.Name = "SelectedBtn";
            this.SelectedBtn.Size = new System.Drawing.Size(46, 23);
            this.SelectedBtn.TabIndex = 1;
            this.SelectedBtn.Text = "OK";
            this.SelectedBtn.UseVisualStyleBackColor = true;
            this.SelectedBtn.Click += new System.EventHandler(this.SelectedBtn_Click);
            // 
            // CameraGroupBox
            // 
            this.CameraGroupBox.Controls.Add(this.SelectAreaBtn);
            this.CameraGroupBox.Controls.Add(this.CameraTreeView);
            this.CameraGroupBox.Controls.Add(this.ClearListBtn);
            this.CameraGroupBox.Controls.Add(this.SelectCameraBtn);
            this.CameraGroupBox.Location = new System.Drawing.Point(2, 2);
            this.CameraGroupBox.Name = "CameraGroupBox";
            this.CameraGroupBox.Size = new System.Drawing.Size(255, 323);
            this.CameraGroupBox.TabIndex = 3;
            this.CameraGroupBox.TabStop = false;
            this.CameraGroupBox.Text = "Camera or Area";
            // 
            // SelectAreaBtn
            // 
            this.SelectAreaBtn.Location = new System.Drawing.Point(93, 294);
            this.SelectAreaBtn.Name = "SelectAreaBtn";
            this.SelectAreaBtn.Size = new System.Drawing.Size(65, 23);
            this.SelectAreaBtn.TabIndex = 6;
            this.SelectAreaBtn.Text = "Area";
            this.SelectAreaBtn.UseVisualStyleBackColor = true;
            this.SelectAreaBtn.Click += new System.EventHandler(this.SelectAreaBtn_Click);
            // 
            // CameraTreeView
            // 
            this.CameraTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.CameraTreeView.Location = new System.Drawing.Point(6, 20);
            this.CameraTreeView.Name = "CameraTreeView";
            this.CameraTreeView.ShowLines = false;
            this.CameraTreeView.ShowNodeToolTips = true;
            this.CameraTreeView.ShowPlusMinus = false;
            this.CameraTreeView.ShowRootLines = false;
            this.CameraTreeView.Size = new System.Drawing.Size(246, 268);
            this.CameraTreeView.TabIndex = 3;
            this.CameraTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CameraTreeView_MouseDown);
            // 
            // ClearListBtn
            // 
            this.ClearListBtn.Location = new System.Drawing.Point(184, 294);
            this.ClearListBtn.Name = "ClearListBtn";
            this.ClearListBtn.Size = new System.Drawing.Size(65, 23);
            this.ClearListBtn.TabIndex = 5;
            this.ClearListBtn.Text = "Clear";
            this.ClearListBtn.UseVisualStyleBackColor = true;
            this.ClearListBtn.Click += new System.EventHandler(this.ClearListBtn_Click);
            // 
            // SelectCameraBtn
            // 
            this.SelectCameraBtn.Location = new System.Drawing.Point(2, 294);
            this.SelectCameraBtn.Name = "SelectCameraBtn";
            this.SelectCameraBtn.Size = new System.Drawing.Size(65, 23);
            this.SelectCameraBtn.TabIndex = 4;
            this.SelectCameraBtn.Text = "Camera";
            this.SelectCameraBtn.UseVisualStyleBackColor = true;
            this.SelectCameraBtn.Click += new System.EventHandler(this.SelectCameraBtn_Click);
            // 
            // ConditionPanel
            // 
            this.ConditionPanel.Controls.Add(this.ReportTypePanel);
            this.ConditionPanel.Controls.Add(this.CameraPanel);
            this.ConditionPanel.Location = new System.Drawing.Point(0, 3);
            this.ConditionPanel.Name = "ConditionPanel";
            this.ConditionPanel.Size = new System.Drawing.Size(285, 614);
            this.ConditionPanel.TabIndex = 2;
            // 
            // CameraImageList
            // 
            this.CameraImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.CameraImageList.ImageSize = new System.Drawing.Size(20, 20);
            this.CameraImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ContextMenuStrip
            // 
            this.ContextMenuStrip.BackColor = System.Drawing.Color.Transparent;
            this.ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DeleteToolStripMenuItem});
            this.ContextMenuStrip.Name = "ContextMenuStrip";
            this.ContextMenuStrip.Size = new System.Drawing.Size(114, 26);
            // 
            // DeleteToolStripMenuItem
            // 
            this.DeleteToolStripMenuItem.BackColor = System.Drawing.Color.Transparent;
            this.DeleteToolStripMenuItem.ForeColor = System.Drawing.SystemColors.Control;
            this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
            this.DeleteToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.DeleteToolStripMenuItem.Text = "Delete";
            this.DeleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
            // 
            // SCWorkSpaceSidePanelUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ConditionPanel);
            this.Name = "SCWorkSpaceSidePanelUserControl";
            this.Size = new System.Drawing.Size(285, 660);
            this.ReportTypePanel.ResumeLayout(false);
            this.TypeGroupBox.ResumeLayout(false);
            this.CameraPanel.ResumeLayout(false);
            this.SelectAreaPanel.ResumeLayout(false);
            this.SelectCameraPanel.ResumeLayout(false);
            this.SelectCameraPanel.PerformLayout();
            this.CameraGroupBox.ResumeLayout(false);
            this.ConditionPanel.ResumeLayout(false);
            this.ContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region 类型定义
        /// <summary>
        /// 统计类型
        /// </summary>
        public enum ActionType : byte
        {
            /// <summary>
            /// The values match StatisticsTypeComboBox indices, as mapped in UpdateConditionsParam.
            /// </summary>
            Enter = 0,
            Exit = 1,
        }

        /// <summary>
        /// 条件参数
        /// </summary>
        public struct ConditionsParam
        {
            /// <summary>
            /// All four fields are filled by UpdateConditionsParam before each
            /// ConditionsChangedNotify.
            /// </summary>
            public ReportType enumReportType;
            public ActionType enumActionType;
            public DateTime struTime;
            /// <summary>
            /// Holds the same list instance as m_lstSelectedCamera, not a copy.
            /// </summary>
            public List<Item> lstSelectedCamera;
        }

        /// <summary>
        /// 树节点类型
        /// </summary>
        private enum NodeType : byte
        {
            Group = 0,
            Camera = 1,
        }

        /// <summary>
        /// 报表类型
        /// </summary>
        public enum ReportType : byte
        {
            /// <summary>
            /// Day through Year correspond to ReportTypeComboBox indices 0 through 3.
            /// </summary>
            Day = 0,
            Week = 1,
            Month = 2,
            Year = 3,
        }
        #endregion
    }
}
