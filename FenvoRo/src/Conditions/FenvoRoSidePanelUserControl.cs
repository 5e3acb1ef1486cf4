/*
 * Builds a face-search side panel where the user sets attribute filters, an optional face picture,
 * a time range and a list of cameras. The Search button packs all of these into a SearchParam and
 * raises ConditionsChangedNotify. Each time the camera picker opens, its camera list is reloaded
 * from MilestoneDataInteraction, checked entries are moved into m_lstSelectedCamera, and every
 * camera lookup matches by Name. A chosen picture is re-encoded as JPEG and sent as Base64 through
 * SendChat. Whether a picture is set is read back from whether selectPic_btn is hidden.
 */
using FenvoRo.Data;
using FenvoRo.Properties;
using FenvoRo.Tab;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace FenvoRo.Conditions
{
  public class FenvoRoSidePanelUserControl : SidePanelUserControl
  {
    private const int m_iSelectedCamreaMaxNum = 20;
    /// <summary>
    /// Tracks whether ConditionPanel is shown. The constructor hides the panel, so this starts the
    /// control's life as false.
    /// </summary>
    private bool m_bConditionPanelState = true;
    /// <summary>
    /// True while the camera picker panel is open, so SelectCameraBtn toggles the picker.
    /// </summary>
    private bool m_bCameraListAreaState;
    /// <summary>
    /// Cameras reported by the server. The list is replaced, not merged, each time the picker
    /// opens.
    /// </summary>
    private List<Item> m_lstServerCamera = new List<Item>();
    /// <summary>
    /// Cameras the user has committed with OK. Membership is tested by Name, so two items with the
    /// same name count as one.
    /// </summary>
    private List<Item> m_lstSelectedCamera = new List<Item>();
    /// <summary>
    /// A struct that UpdateConditionsParam fills field by field before each Search. Handlers
    /// receive a copy of it.
    /// </summary>
    private SearchParam m_struConditionsParam = new SearchParam() ;
    /// <summary>
    /// Set while a face picture is present. The mouse-leave check then raises any similarity below
    /// 80 back to 80.
    /// </summary>
    private bool bSimilarity;
    private object m_csSearchLock = new object();
    private IContainer components;
    private Panel ReportTypePanel;
    private Panel CameraPanel;
    private GroupBox TypeGroupBox;
    private Panel ConditionPanel;
    private GroupBox CameraGroupBox;
    private TreeView CameraTreeView;
    private Button ClearListBtn;
    private Button SelectCameraBtn;
    private Button SelectedBtn;
    private Panel SelectCameraPanel;
    private ImageList CameraImageList;
    private ContextMenuStrip ContextMenuStrip;
    private ToolStripMenuItem DeleteToolStripMenuItem;
    private TreeView SelectCameraTreeView;
    private TextBox SearchTextBox;
    private Label label2;
    private TextBox m_textBoxSimilarity;
    private Label label1;
    private CheckBox m_checkSmile;
    private CheckBox m_checkGlasses;
    private CheckBox m_checkGender;
    private CheckBox m_checkAge;
    private CheckBox m_checkSimilarity;
    private ComboBox m_comboBoxSmile;
    private ComboBox m_comboBoxGlasses;
    private ComboBox m_comboxGender;
    private Panel panel1;
    private GroupBox groupBox1;
    private PictureBox m_pictureDelete;
    private Button selectPic_btn;
    private PictureBox m_pictureDisplay;
    private Panel panel2;
    private GroupBox groupBox2;
    private Label label9;
    private Label label6;
    private Button search_btn;
    private DateTimePicker m_dataTimeEnd;
    private DateTimePicker m_dataTimeFrom;
    private ComboBox comboBoxAgeGroup;

    /// <summary>
    /// Raised by OnAlarm with the current search parameters after the Search button refreshes them.
    /// </summary>
    public event ConditionsChangedAlarmEvent ConditionsChangedNotify;

    private void OnAlarm()
    {
      // With no subscriber the call is skipped, because invoking a null event would throw.
      if (ConditionsChangedNotify == null)
        return;
      // The struct is passed by value, but lstSelectedCamera and faceImage are references. A
      // handler therefore sees later edits to the selected-camera list.
      ConditionsChangedNotify(m_struConditionsParam);
    }

    public FenvoRoSidePanelUserControl()
    {
      InitializeComponent();
      // Starts with both the condition panel and the picker hidden. A later tab change shows the
      // panel.
      HideConditionPanel();
      HideSelectCameraArea();
      SearchTextBox.BackColor = Color.DarkGray;
      SelectCameraPanel.BackColor = Color.DarkGray;
      SelectCameraTreeView.BackColor = Color.DarkGray;
       m_comboxGender.SelectedIndex =0 ;
       m_comboBoxGlasses.SelectedIndex = 0;
       m_comboBoxSmile.SelectedIndex =0 ;
       comboBoxAgeGroup.SelectedIndex = 0;
      // The default time range is the last 24 hours, ending at construction time.
      m_dataTimeFrom.Value= System.DateTime.Now.AddDays(-1);
      m_dataTimeFrom.CustomFormat = "yyyy-MM-dd HH:mm:ss";

      m_dataTimeEnd.Value = System.DateTime.Now;
      m_dataTimeEnd.CustomFormat = "yyyy-MM-dd HH:mm:ss";

      // Similarity stays unchecked and locked until a face picture is supplied.
      m_checkSimilarity.Checked = false;
      m_checkSimilarity.Enabled = false;
      m_textBoxSimilarity.Enabled = false;
    }

    /// <summary>
    /// The Face Alarm tab hides the condition panel. Any other tab shows it. Both paths close the camera
    /// picker, and the state flag avoids repeating a show or hide.
    /// </summary>
    public void fnHandleTabChangedEvent(FenvoRoWorkSpaceToolbarPluginInstance.CurrentTab enumCurTab)
    {
      if (enumCurTab == FenvoRoWorkSpaceToolbarPluginInstance.CurrentTab.Realtime)
      {
        if (m_bConditionPanelState)
        {
          HideConditionPanel();
          HideSelectCameraArea();
        }
      }
      else
      {
        if (m_bConditionPanelState)
          return;
        ShowConditionPanel();
        HideSelectCameraArea();
      }
    }

    private void HideConditionPanel()
    {
      ConditionPanel.Hide();
      m_bConditionPanelState = false;
    }

    private void ShowConditionPanel()
    {
      ConditionPanel.Show();
      m_bConditionPanelState = true;
    }

    /// <summary>
    /// Opening the picker refreshes the server list and lists only cameras not yet selected.
    /// Clicking again while it is open closes it.
    /// </summary>
    private void SelectCameraBtn_Click(object sender, EventArgs e)
    {
      if (m_bCameraListAreaState)
      {
        HideSelectCameraArea();
      }
      else
      {
        UpdateMilestoneServerCameraList();
        AddItemToSelectCameraTreeView();
        ShowSelectCameraArea();
      }
    }

    private void ClearListBtn_Click(object sender, EventArgs e)
    {
      ClearCameraTreeView();
      // Empties both the displayed tree and the backing list, so the next Search sends no cameras.
      m_lstSelectedCamera.Clear();
       ConditionsParamChanged();
    }

    private void ClearCameraTreeView()
    {
      // Both lists are cleared together because AddItemToCameraTreeView adds one icon per node it
      // adds.
      CameraImageList.Images.Clear();
      CameraTreeView.Nodes.Clear();
    }

    /// <summary>
    /// Commits the picker. Cameras that are no longer on the server are dropped first, then the
    /// checked ones are appended, and the tree is redrawn from the whole list.
    /// </summary>
    private void SelectedBtn_Click(object sender, EventArgs e)
    { 
      // The loop runs over a ToArray copy because removing from a List while enumerating it
      // throws.
      foreach (Item tSelectedCameraItem in m_lstSelectedCamera.ToArray())
      {
        if (!m_lstServerCamera.Exists((s) => s.Name == tSelectedCameraItem.Name))
          m_lstSelectedCamera.Remove(tSelectedCameraItem);
      }
      List<Item> selectedCameraItemList = GetSelectedCameraItemList();
      m_lstSelectedCamera.AddRange(selectedCameraItemList);
      ClearCameraTreeView();
      AddItemToCameraTreeView();
      HideSelectCameraArea();
      ConditionsParamChanged();
    }

    private void HideSelectCameraArea()
    {
      SelectCameraTreeView.Nodes.Clear();
      SelectCameraPanel.Hide();
      m_bCameraListAreaState = false;
    }

    private void ShowSelectCameraArea()
    {
      SearchTextBox.Text = "Search cameras...";
      SelectCameraPanel.Show();
      m_bCameraListAreaState = true;
    }

    private void AddItemToCameraTreeView()
    {
      // Each node's full camera name goes into its tooltip. The delete handler relies on the
      // tooltip because the visible text is shortened.
      CameraTreeView.ImageList = CameraImageList;
      CameraTreeView.BeginUpdate();
      foreach (Item item in m_lstSelectedCamera)
      {
        CameraImageList.Images.Add(Resources.icontree_camera);
        TreeNode treeNode = new TreeNode();
        // Drops the text from the first space up to, but not including, the second space. For
        // example, "A B C" gives iFirstSpace = 1 and iSecondSpace = 3, and Remove(1, 2) leaves "A C". A name
        // with fewer than two spaces stays whole.
        int iFirstSpace = item.Name.IndexOf(" ");
        int iSecondSpace = iFirstSpace < 0 ? -1 : item.Name.IndexOf(" ", iFirstSpace + 1);
        string strShortName = iSecondSpace < 0 ? item.Name : item.Name.Remove(iFirstSpace, iSecondSpace - iFirstSpace);
        treeNode.ToolTipText = item.Name;
        treeNode.Text = strShortName;
        treeNode.Name = strShortName;
        CameraTreeView.Nodes.Add(treeNode);
      }
      CameraTreeView.EndUpdate();
    }

    /// <summary>
    /// Fills the picker with server cameras not already selected, tagging each as Camera so
    /// FindAllCameraTreeNodes will pick it up.
    /// </summary>
    private void AddItemToSelectCameraTreeView()
    {
      // An empty server list leaves the picker blank.
      if (m_lstServerCamera.Count == 0)
        return;
      List<Item> objList = new List<Item>();
      foreach (Item tItem in m_lstServerCamera)
      {
        if (!m_lstSelectedCamera.Exists((s) => s.Name == tItem.Name))
          objList.Add(tItem);
      }
      SelectCameraTreeView.BeginUpdate();
      foreach (Item tItem in objList)
      {
        TreeNode treeNode = new TreeNode();
        treeNode.Text = tItem.Name;
        treeNode.Name = tItem.Name;
        treeNode.Tag = NodeType.Camera;
        SelectCameraTreeView.Nodes.Add(treeNode);
      }
      SelectCameraTreeView.EndUpdate();
    }

    private void CameraTreeView_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Right)
        return;
      TreeNode nodeAt = CameraTreeView.GetNodeAt(new Point(e.X, e.Y));
      if (nodeAt == null)
        return;
      // Attaching the menu to the node and selecting it makes Delete act on the node under the
      // pointer, not on an earlier selection.
      nodeAt.ContextMenuStrip = ContextMenuStrip;
      CameraTreeView.SelectedNode = nodeAt;
    }

    private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (CameraTreeView.SelectedNode != null)
      {
        // Matches by ToolTipText, which holds the full name; the node's Text is only the shortened
        // form.
        Item obj = m_lstSelectedCamera.Find((s) => s.Name == CameraTreeView.SelectedNode.ToolTipText);
        m_lstSelectedCamera.Remove(obj);
        CameraTreeView.SelectedNode.Remove();
      }
      ConditionsParamChanged();
    }

    /// <summary>
    /// Cascades a user check to all child nodes, then checks the parent only when every sibling is
    /// checked. Nodes in this file are all added at root level, so the parent step only matters for
    /// nested trees.
    /// </summary>
    private void SelectCameraTreeView_AfterCheck(object sender, TreeViewEventArgs e)
    {
      SelectCameraTreeView.Enabled = false;
      // A check set by code, including the child and parent updates below, arrives with Action
      // Unknown. Such events are skipped, so the cascade does not re-enter itself.
      if (e.Action != TreeViewAction.Unknown)
      {
        CheckAllChildNodes(e.Node, e.Node.Checked);
        bool bAllChecked = true;
        if (e.Node.Parent != null)
        {
          for (int index = 0; index < e.Node.Parent.Nodes.Count; ++index)
          {
            if (!e.Node.Parent.Nodes[index].Checked)
              bAllChecked = false;
          }
          e.Node.Parent.Checked = bAllChecked;
        }
      }
      SelectCameraTreeView.Enabled = true;
    }

    /// <summary>
    /// Sets every descendant, at any depth, to the given state.
    /// </summary>
    private void CheckAllChildNodes(TreeNode treeNode, bool bNodeChecked)
    {
      foreach (TreeNode node in treeNode.Nodes)
      {
        node.Checked = bNodeChecked;
        if (node.Nodes.Count > 0)
          CheckAllChildNodes(node, bNodeChecked);
      }
    }

    /// <summary>
    /// Swaps in the server's current camera list. It runs each time the picker opens, so stale
    /// entries are pruned when OK is pressed.
    /// </summary>
    private void UpdateMilestoneServerCameraList()
    {
      m_lstServerCamera.Clear();
      m_lstServerCamera = MilestoneDataInteraction.GetInstance().GetCameras();
    }

    /// <summary>
    /// Turns the checked picker nodes into server Items by name. A node whose name is no longer on
    /// the server is skipped.
    /// </summary>
    private List<Item> GetSelectedCameraItemList()
    {
      List<Item> lstSelectedCameraItem = new List<Item>();
      List<TreeNode> selectedCameraTreeNodeList = GetSelectedCameraTreeNodeList();
      foreach (TreeNode tNode in selectedCameraTreeNodeList)
      {
        Item obj = m_lstServerCamera.Find((s) => s.Name == tNode.Name);
        if (obj != null)
          lstSelectedCameraItem.Add(obj);
      }
      return lstSelectedCameraItem;
    }

    private List<TreeNode> GetSelectedCameraTreeNodeList()
    {
      List<TreeNode> lstSelectedNode = new List<TreeNode>();
      foreach (TreeNode node in SelectCameraTreeView.Nodes)
      {
        List<TreeNode> lstCameraNode = FindAllCameraTreeNodes(node);
        if (lstCameraNode != null && lstCameraNode.Count > 0)
          lstSelectedNode.AddRange(lstCameraNode);
      }
      return lstSelectedNode;
    }

    /// <summary>
    /// Collects checked nodes tagged Camera from the given node and its subtree. Nodes with a null
    /// Tag are ignored.
    /// </summary>
    private List<TreeNode> FindAllCameraTreeNodes(TreeNode treeNode)
    {
      List<TreeNode> lstCameraNode = new List<TreeNode>();
      if (treeNode.Tag != null && (NodeType) treeNode.Tag == NodeType.Camera && treeNode.Checked)
        lstCameraNode.Add(treeNode);
      if (treeNode.Nodes.Count > 0)
      {
        foreach (TreeNode node in treeNode.Nodes)
        {
          if (node.Tag != null && (NodeType) node.Tag == NodeType.Camera && node.Checked)
            lstCameraNode.Add(node);
          if (node.Nodes.Count > 0)
          {
            List<TreeNode> lstChildCameraNode = FindAllCameraTreeNodes(node);
            if (lstChildCameraNode != null && lstChildCameraNode.Count > 0)
              lstCameraNode.AddRange(lstChildCameraNode);
          }
        }
      }
      return lstCameraNode;
    }

    private void ConditionsParamChanged()
    {
    }

    /// <summary>
    /// Copies the controls into m_struConditionsParam. An unchecked filter becomes "unknown", or
    /// "0" for similarity, so the receiver can tell it is off.
    /// </summary>
    private void UpdateConditionsParam()
    {
      if (m_checkSimilarity.Checked)
      {
       m_struConditionsParam.similarity = m_textBoxSimilarity.Text;
      }
      else
      {
        m_struConditionsParam.similarity = "0";
      }
      if (m_checkAge.Checked)
      {
        m_struConditionsParam.bAge = true;
        m_struConditionsParam.ageGroup = comboBoxAgeGroup.Text;
      }
      else
      {
        m_struConditionsParam.bAge = false;
        m_struConditionsParam.ageGroup = "unknown";
      }

      if (m_checkGender.Checked)
      {
        // An index other than 0 or 1 leaves the value from the previous search in place. The same
        // holds for glasses and smile.
        if (m_comboxGender.SelectedIndex == 0)
        {
          m_struConditionsParam.gender = "male";
        }
        else if (m_comboxGender.SelectedIndex == 1)
        {
          m_struConditionsParam.gender = "female";
        }
      }
      else
      {
        m_struConditionsParam.gender = "unknown";
      }
      
      if (m_checkGlasses.Checked)
      {
        if(m_comboBoxGlasses.SelectedIndex==0)
        {
          m_struConditionsParam.glass = "yes";
        }
        else if(m_comboBoxGlasses.SelectedIndex==1)
        {
          m_struConditionsParam.glass = "no";
        }
      }
      else
      {
        m_struConditionsParam.glass = "unknown";
      }
      if (m_checkSmile.Checked)
      {
        if (m_comboBoxSmile.SelectedIndex == 0)
        {
          m_struConditionsParam.smile = "yes";
        }
        else if (m_comboBoxSmile.SelectedIndex == 1)
        {
          m_struConditionsParam.smile = "no";
        }
      }
      else
      {
        m_struConditionsParam.smile = "unknown";
      }
      // A hidden Select Picture button means a picture is on display, either picked from a file or
      // pushed in by fnHandleImageSearchEvent.
      if(selectPic_btn.Visible==true)
      {
        m_struConditionsParam.bImage = false;
        m_struConditionsParam.faceImage = null;
      }
      else
      {
        m_struConditionsParam.bImage = true;
        m_struConditionsParam.faceImage = m_pictureDisplay.Image;
      }
     
      // Converts to UTC before formatting; T and Z are written literally. For example, 10:00:00
      // local in a zone two hours ahead of UTC gives 08:00:00 followed by Z.
      m_struConditionsParam.struStartTime = m_dataTimeFrom.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
      m_struConditionsParam.struEndTime = m_dataTimeEnd.Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
      // Stores a reference to the live list, not a snapshot.
      m_struConditionsParam.lstSelectedCamera = m_lstSelectedCamera;
    }

    /// <summary>
    /// Rebuilds the picker from unselected server cameras whose name contains the typed text. The
    /// match uses string.IndexOf, which is case-sensitive, so "Cam" matches "Cam 1" but not "cam
    /// 1". An empty filter matches everything.
    /// </summary>
    private void SearchTextBox_TextChanged(object sender, EventArgs e)
    {
      // Holds the lock while filtering and rebuilding, so runs of this handler do not overlap.
      lock (m_csSearchLock)
      {
        if (m_lstServerCamera.Count == 0)
          return;
        // The placeholder set when the picker opens filters nothing.
        string strCameraName = SearchTextBox.Text == "Search cameras..." ? "" : SearchTextBox.Text;
        List<Item> lstUnselectedCamera = new List<Item>();
        foreach (Item tItem in m_lstServerCamera)
        {
          if (!m_lstSelectedCamera.Exists((s) => s.Name == tItem.Name))
            lstUnselectedCamera.Add(tItem);
        }
        List<Item> lstMatchedCamera = new List<Item>();
        foreach (Item tItem in lstUnselectedCamera)
        {
          if (0 <= tItem.Name.IndexOf(strCameraName))
            lstMatchedCamera.Add(tItem);
        }
        // Clearing the nodes drops any checks made before the text changed.
        SelectCameraTreeView.Nodes.Clear();
        SelectCameraTreeView.BeginUpdate();
        foreach (Item tItem in lstMatchedCamera)
        {
          TreeNode treeNode = new TreeNode();
          treeNode.Text = tItem.Name;
          treeNode.Name = tItem.Name;
          treeNode.Tag = NodeType.Camera;
          SelectCameraTreeView.Nodes.Add(treeNode);
        }
        SelectCameraTreeView.EndUpdate();
      }
    }

    /// <summary>
    /// Lets through only digits, backspace and '.'; any other key is swallowed by setting Handled.
    /// </summary>
    private void m_textBoxSimilarity_KeyPress(object sender, KeyPressEventArgs e)
    {
      if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b' && e.KeyChar != '.')
        e.Handled = true;
    }

    private void m_textboxAgeStart_KeyPress(object sender, KeyPressEventArgs e)
    {
      if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b' && e.KeyChar != '.')
        e.Handled = true;
    }

    private void m_textboxAgeEnd_KeyPress(object sender, KeyPressEventArgs e)
    {
      if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b' && e.KeyChar != '.')
        e.Handled = true;
    }

    /// <summary>
    /// On success, shows a copy of the picture, sends it to the plugin and swaps Select for Delete.
    /// Similarity is then forced on at a default of 80, with its checkbox locked so it cannot be
    /// turned off.
    /// </summary>
    private void selectPic_btn_Click(object sender, EventArgs e)
    {
      try
      {
        OpenFileDialog objOpenFileDialog = new OpenFileDialog();
        objOpenFileDialog.Filter = "All Image Formats(*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif|Bitmaps (*.bmp)|*.bmp|GIFs (*.gif)|*.gif|JPEGs (*.jpg)|*.jpg;*.jpeg|PNGs (*.png)|*.png|TIFs (*.tif)|*.tif|All Files (*.*)|*.*";
        if (objOpenFileDialog.ShowDialog() == DialogResult.OK)
        {
          string fileName = objOpenFileDialog.FileName;
          // A copy is shown, so the file is released at once.
          using (Image objFileImage = Image.FromFile(fileName))
            m_pictureDisplay.Image = new Bitmap(objFileImage);
          sendGetPicTargetModelDataRequest(m_pictureDisplay.Image);//send to Plugin
          selectPic_btn.Visible = false;
          m_pictureDelete.Visible = true;
          m_checkSimilarity.Checked = true;
          m_checkSimilarity.Enabled = false;
          bSimilarity = true;
          m_textBoxSimilarity.Text = "80";
          m_textBoxSimilarity.Enabled = true;
        }
        else
        {
          // Reached only on cancel, while no picture is set, since the button is hidden once a
          // picture is shown.
          m_checkSimilarity.Checked = false;
            m_checkSimilarity.Enabled = false;
            m_textBoxSimilarity.Enabled = false;
        }
      }
      catch (Exception)
      {
        // A file that cannot be read as an image ends here, and the display is left empty.
        m_pictureDisplay.Image = null;
        MessageBox.Show("Invalid Picture!");
      }
    }

    //向Plugin发送一个对象属性值请求
    private void sendGetPicTargetModelDataRequest(System.Drawing.Image image)
    {
     // Re-encodes the image as JPEG whatever its source format, then sends it as Base64 under the
     // "PicTargetModelData_Request" name.
     using (var ms = new MemoryStream()) {  
                    //set the type of image format that it need to convert to 
                    //you can also change format to other like .JPEG or others 
                    image.Save(ms, ImageFormat.Jpeg);//put image into stream
                    Byte[] bytes = ms.ToArray();     //convert stream to byte[] 
                    ms.Close();
     string strBase64Image = System.Convert.ToBase64String(bytes);
    //发送请求
     MilestoneDataInteraction.GetInstance().SendChat("PicTargetModelData_Request", strBase64Image);
        }
    }

    /// <summary>
    /// Returns the panel to the no-picture state: Select shown, similarity unchecked, emptied and
    /// disabled, and the 80 floor lifted.
    /// </summary>
    private void m_pictureDelete_Click(object sender, EventArgs e)
    {
        //hide 
        m_pictureDisplay.Image = null ;
        selectPic_btn.Visible = true;
        m_pictureDelete.Visible = false;
        m_checkSimilarity.Enabled = true;
        m_checkSimilarity.Checked = false;
        bSimilarity = false;
        m_textBoxSimilarity.Text ="";
        m_checkSimilarity.Checked = false;
        m_checkSimilarity.Enabled = false;
        m_textBoxSimilarity.Enabled = false;
    }

    private void search_btn_Click(object sender, EventArgs e)
    {
      // Refreshes the parameters before raising the event, so subscribers never get stale values.
      UpdateConditionsParam();
      OnAlarm();
    }

    /// <summary>
    /// Lets other code start a picture search. The Image is only displayed, while byteImage is sent
    /// as given without re-encoding. Any exception is swallowed, which can leave the panel
    /// half-updated.
    /// </summary>
    public void fnHandleImageSearchEvent(System.Drawing.Image image,Byte[] byteImage)
    {
   
        try
        {
             ShowConditionPanel();
            m_pictureDisplay.Image = image;
            selectPic_btn.Visible = false;
            m_pictureDelete.Visible = true;
            m_checkSimilarity.Checked = true;
            m_checkSimilarity.Enabled = false;
            bSimilarity = true;
            m_textBoxSimilarity.Text = "80";
            m_textBoxSimilarity.Enabled = true;
             MilestoneDataInteraction.GetInstance().SendChat("PicTargetModelData_Request", System.Convert.ToBase64String(byteImage));
        }
        catch(Exception)
        {
        }
        
      
    }

    /// <summary>
    /// Checks the value when the pointer leaves. A value above 100 is cleared. With a picture set,
    /// a value below 80 becomes 80; for example, 50 becomes 80. Empty or non-integer text, such as
    /// "80.5" or the text just cleared, throws in Convert.ToInt32 and lands in the catch, which
    /// keeps the text as it is.
    /// </summary>
    private void m_textBoxSimilarity_MouseLeave(object sender, EventArgs e)
    {
      try
      {
        if (Convert.ToInt32(m_textBoxSimilarity.Text) > 100)
        {
          m_textBoxSimilarity.Text = "";
        }
        if (bSimilarity && Convert.ToInt32(m_textBoxSimilarity.Text) < 80)
        {
          m_textBoxSimilarity.Text = "80";
        }
        m_textBoxSimilarity.ReadOnly = true;
      }
      catch
      {
        m_textBoxSimilarity.ReadOnly = true;
      }
       
    }

    /// <summary>
    /// Together with the mouse-leave handler, this makes the box editable only while the pointer is
    /// over it.
    /// </summary>
    private void m_textBoxSimilarity_MouseEnter(object sender, EventArgs e)
    {
      m_textBoxSimilarity.ReadOnly = false;
    }

    protected override void Dispose(bool disposing)
    {
    }

    /// <summary>
    /// Creates the child controls, nests them into panels and group boxes, and wires their event
    /// handlers. Layout is suspended until every control is placed.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ReportTypePanel = new Panel();
      TypeGroupBox = new GroupBox();
      comboBoxAgeGroup = new ComboBox();
      m_comboBoxSmile = new ComboBox();
      m_comboBoxGlasses = new ComboBox();
      m_comboxGender = new ComboBox();
      label2 = new Label();
      m_textBoxSimilarity = new TextBox();
      label1 = new Label();
      m_checkSmile = new CheckBox();
      m_checkGlasses = new CheckBox();
      m_checkGender = new CheckBox();
      m_checkAge = new CheckBox();
      m_checkSimilarity = new CheckBox();
      CameraPanel = new Panel();
      SelectCameraPanel = new Panel();
      SearchTextBox = new TextBox();
      SelectCameraTreeView = new TreeView();
      SelectedBtn = new Button();
      CameraGroupBox = new GroupBox();
      CameraTreeView = new TreeView();
      ClearListBtn = new Button();
      SelectCameraBtn = new Button();
      ConditionPanel = new Panel();
      search_btn = new Button();
      panel2 = new Panel();
      groupBox2 = new GroupBox();
      m_dataTimeEnd = new DateTimePicker();
      m_dataTimeFrom = new DateTimePicker();
      label9 = new Label();
      label6 = new Label();
      panel1 = new Panel();
      groupBox1 = new GroupBox();
      m_pictureDelete = new PictureBox();
      selectPic_btn = new Button();
      m_pictureDisplay = new PictureBox();
      CameraImageList = new ImageList(components);
      ContextMenuStrip = new ContextMenuStrip(components);
      DeleteToolStripMenuItem = new ToolStripMenuItem();
      ReportTypePanel.SuspendLayout();
      TypeGroupBox.SuspendLayout();
      CameraPanel.SuspendLayout();
      SelectCameraPanel.SuspendLayout();
      CameraGroupBox.SuspendLayout();
      ConditionPanel.SuspendLayout();
      panel2.SuspendLayout();
      groupBox2.SuspendLayout();
      panel1.SuspendLayout();
      groupBox1.SuspendLayout();
      ((ISupportInitialize) m_pictureDelete).BeginInit();
      ((ISupportInitialize) m_pictureDisplay).BeginInit();
      ContextMenuStrip.SuspendLayout();
      SuspendLayout();

      ReportTypePanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      ReportTypePanel.Controls.Add(TypeGroupBox);
      ReportTypePanel.Location = new Point(3, 3);
      ReportTypePanel.Name = "ReportTypePanel";
      ReportTypePanel.Size = new Size(256, 144);
      ReportTypePanel.TabIndex = 0;

      TypeGroupBox.BackColor = SystemColors.Control;
      TypeGroupBox.Controls.Add(comboBoxAgeGroup);
      TypeGroupBox.Controls.Add(m_comboBoxSmile);
      TypeGroupBox.Controls.Add(m_comboBoxGlasses);
      TypeGroupBox.Controls.Add(m_comboxGender);
      TypeGroupBox.Controls.Add(label2);
      TypeGroupBox.Controls.Add(m_textBoxSimilarity);
      TypeGroupBox.Controls.Add(label1);
      TypeGroupBox.Controls.Add(m_checkSmile);
      TypeGroupBox.Controls.Add(m_checkGlasses);
      TypeGroupBox.Controls.Add(m_checkGender);
      TypeGroupBox.Controls.Add(m_checkAge);
      TypeGroupBox.Controls.Add(m_checkSimilarity);
      TypeGroupBox.Location = new Point(0, 2);
      TypeGroupBox.Name = "TypeGroupBox";
      TypeGroupBox.Size = new Size(238, 132);
      TypeGroupBox.TabIndex = 3;
      TypeGroupBox.TabStop = false;
      TypeGroupBox.Text = "Attributes";

      comboBoxAgeGroup.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBoxAgeGroup.FormattingEnabled = true;
      comboBoxAgeGroup.Items.AddRange(new object[] { "child", "young", "middle", "old" });
      comboBoxAgeGroup.Location = new Point(122, 39);
      comboBoxAgeGroup.Name = "comboBoxAgeGroup";
      comboBoxAgeGroup.Size = new Size(73, 20);
      comboBoxAgeGroup.TabIndex = 28;

      m_comboBoxSmile.DropDownStyle = ComboBoxStyle.DropDownList;
      m_comboBoxSmile.FormattingEnabled = true;
      m_comboBoxSmile.Items.AddRange(new object[] { "Yes", "No" });
      m_comboBoxSmile.Location = new Point(122, 106);
      m_comboBoxSmile.Name = "m_comboBoxSmile";
      m_comboBoxSmile.Size = new Size(73, 20);
      m_comboBoxSmile.TabIndex = 13;

      m_comboBoxGlasses.DropDownStyle = ComboBoxStyle.DropDownList;
      m_comboBoxGlasses.FormattingEnabled = true;
      m_comboBoxGlasses.Items.AddRange(new object[] { "Yes", "No" });
      m_comboBoxGlasses.Location = new Point(122, 85);
      m_comboBoxGlasses.Name = "m_comboBoxGlasses";
      m_comboBoxGlasses.Size = new Size(73, 20);
      m_comboBoxGlasses.TabIndex = 12;

      m_comboxGender.DropDownStyle = ComboBoxStyle.DropDownList;
      m_comboxGender.FormattingEnabled = true;
      m_comboxGender.Items.AddRange(new object[] { "Male", "Female" });
      m_comboxGender.Location = new Point(122, 61);
      m_comboxGender.Name = "m_comboxGender";
      m_comboxGender.Size = new Size(73, 20);
      m_comboxGender.TabIndex = 11;

      label2.AutoSize = true;
      label2.Location = new Point(181, 21);
      label2.Name = "label2";
      label2.Size = new Size(11, 12);
      label2.TabIndex = 7;
      label2.Text = "%";

      m_textBoxSimilarity.Location = new Point(137, 15);
      m_textBoxSimilarity.Name = "m_textBoxSimilarity";
      m_textBoxSimilarity.Size = new Size(38, 21);
      m_textBoxSimilarity.TabIndex = 6;
      m_textBoxSimilarity.KeyPress += new KeyPressEventHandler(m_textBoxSimilarity_KeyPress);
      m_textBoxSimilarity.MouseEnter += new EventHandler(m_textBoxSimilarity_MouseEnter);
      m_textBoxSimilarity.MouseLeave += new EventHandler(m_textBoxSimilarity_MouseLeave);

      label1.AutoSize = true;
      label1.Location = new Point(120, 21);
      label1.Name = "label1";
      label1.Size = new Size(11, 12);
      label1.TabIndex = 5;
      label1.Text = ">";

      m_checkSmile.AutoSize = true;
      m_checkSmile.Location = new Point(8, 112);
      m_checkSmile.Name = "m_checkSmile";
      m_checkSmile.Size = new Size(54, 16);
      m_checkSmile.TabIndex = 4;
      m_checkSmile.Text = "Smile";
      m_checkSmile.UseVisualStyleBackColor = true;

      m_checkGlasses.AutoSize = true;
      m_checkGlasses.Location = new Point(8, 89);
      m_checkGlasses.Name = "m_checkGlasses";
      m_checkGlasses.Size = new Size(96, 16);
      m_checkGlasses.TabIndex = 3;
      m_checkGlasses.Text = "Wear Glasses";
      m_checkGlasses.UseVisualStyleBackColor = true;

      m_checkGender.AutoSize = true;
      m_checkGender.Location = new Point(8, 66);
      m_checkGender.Name = "m_checkGender";
      m_checkGender.Size = new Size(60, 16);
      m_checkGender.TabIndex = 2;
      m_checkGender.Text = "Gender";
      m_checkGender.UseVisualStyleBackColor = true;

      m_checkAge.AutoSize = true;
      m_checkAge.Location = new Point(8, 43);
      m_checkAge.Name = "m_checkAge";
      m_checkAge.Size = new Size(42, 16);
      m_checkAge.TabIndex = 1;
      m_checkAge.Text = "Age";
      m_checkAge.UseVisualStyleBackColor = true;

      m_checkSimilarity.AutoSize = true;
      m_checkSimilarity.Location = new Point(8, 20);
      m_checkSimilarity.Name = "m_checkSimilarity";
      m_checkSimilarity.Size = new Size(84, 16);
      m_checkSimilarity.TabIndex = 0;
      m_checkSimilarity.Text = "Similarity";
      m_checkSimilarity.UseVisualStyleBackColor = true;

      CameraPanel.Controls.Add(SelectCameraPanel);
      CameraPanel.Controls.Add(CameraGroupBox);
      CameraPanel.Location = new Point(3, 455);
      CameraPanel.Name = "CameraPanel";
      CameraPanel.Size = new Size(278, 341);
      CameraPanel.TabIndex = 1;

      SelectCameraPanel.BackColor = Color.DarkGray;
      SelectCameraPanel.BorderStyle = BorderStyle.FixedSingle;
      SelectCameraPanel.Controls.Add(SearchTextBox);
      SelectCameraPanel.Controls.Add(SelectCameraTreeView);
      SelectCameraPanel.Controls.Add(SelectedBtn);
      SelectCameraPanel.Location = new Point(4, 16);
      SelectCameraPanel.Name = "SelectCameraPanel";
      SelectCameraPanel.Size = new Size(261, 255);
      SelectCameraPanel.TabIndex = 5;

      SearchTextBox.BackColor = SystemColors.Control;
      SearchTextBox.ForeColor = SystemColors.ButtonShadow;
      SearchTextBox.Location = new Point(3, 0);
      SearchTextBox.Name = "SearchTextBox";
      SearchTextBox.Size = new Size(253, 21);
      SearchTextBox.TabIndex = 5;
      SearchTextBox.Text = "Search cameras...";
      SearchTextBox.TextChanged += new EventHandler(SearchTextBox_TextChanged);

      SelectCameraTreeView.BorderStyle = BorderStyle.None;
      SelectCameraTreeView.CheckBoxes = true;
      SelectCameraTreeView.Location = new Point(3, 24);
      SelectCameraTreeView.Name = "SelectCameraTreeView";
      SelectCameraTreeView.ShowLines = false;
      SelectCameraTreeView.ShowNodeToolTips = true;
      SelectCameraTreeView.ShowPlusMinus = false;
      SelectCameraTreeView.ShowRootLines = false;
      SelectCameraTreeView.Size = new Size(253, 198);
      SelectCameraTreeView.TabIndex = 4;
      SelectCameraTreeView.AfterCheck += new TreeViewEventHandler(SelectCameraTreeView_AfterCheck);

      SelectedBtn.Location = new Point(210, 228);
      SelectedBtn.Name = "SelectedBtn";
      SelectedBtn.Size = new Size(46, 23);
      SelectedBtn.TabIndex = 1;
      SelectedBtn.Text = "OK";
      SelectedBtn.UseVisualStyleBackColor = true;
      SelectedBtn.Click += new EventHandler(SelectedBtn_Click);

      CameraGroupBox.Controls.Add(CameraTreeView);
      CameraGroupBox.Controls.Add(ClearListBtn);
      CameraGroupBox.Controls.Add(SelectCameraBtn);
      CameraGroupBox.Location = new Point(2, 2);
      CameraGroupBox.Name = "CameraGroupBox";
      CameraGroupBox.Size = new Size(273, 336);
      CameraGroupBox.TabIndex = 3;
      CameraGroupBox.TabStop = false;
      CameraGroupBox.Text = "Camera";

      CameraTreeView.BorderStyle = BorderStyle.None;
      CameraTreeView.Location = new Point(6, 20);
      CameraTreeView.Name = "CameraTreeView";
      CameraTreeView.ShowLines = false;
      CameraTreeView.ShowNodeToolTips = true;
      CameraTreeView.ShowPlusMinus = false;
      CameraTreeView.ShowRootLines = false;
      CameraTreeView.Size = new Size(254, 249);
      CameraTreeView.TabIndex = 3;
      CameraTreeView.MouseDown += new MouseEventHandler(CameraTreeView_MouseDown);

      ClearListBtn.Location = new Point(154, 275);
      ClearListBtn.Name = "ClearListBtn";
      ClearListBtn.Size = new Size(82, 23);
      ClearListBtn.TabIndex = 5;
      ClearListBtn.Text = "Clear list";
      ClearListBtn.UseVisualStyleBackColor = true;
      ClearListBtn.Click += new EventHandler(ClearListBtn_Click);

      SelectCameraBtn.Location = new Point(2, 275);
      SelectCameraBtn.Name = "SelectCameraBtn";
      SelectCameraBtn.Size = new Size(118, 23);
      SelectCameraBtn.TabIndex = 4;
      SelectCameraBtn.Text = "Select camera";
      SelectCameraBtn.UseVisualStyleBackColor = true;
      SelectCameraBtn.Click += new EventHandler(SelectCameraBtn_Click);

      ConditionPanel.Controls.Add(search_btn);
      ConditionPanel.Controls.Add(panel2);
      ConditionPanel.Controls.Add(ReportTypePanel);
      ConditionPanel.Controls.Add(panel1);
      ConditionPanel.Controls.Add(CameraPanel);
      ConditionPanel.Location = new Point(0, 3);
      ConditionPanel.Name = "ConditionPanel";
      ConditionPanel.Size = new Size(285, 827);
      ConditionPanel.TabIndex = 2;

      search_btn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      search_btn.AutoSize = true;
      search_btn.Location = new Point(104, 425);
      search_btn.Name = "search_btn";
      search_btn.Size = new Size(87, 23);
      search_btn.TabIndex = 4;
      search_btn.Text = "Search";
      search_btn.UseVisualStyleBackColor = true;
      search_btn.Click += new EventHandler(search_btn_Click);

      panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      panel2.Controls.Add(groupBox2);
      panel2.Location = new Point(3, 314);
      panel2.Name = "panel2";
      panel2.Size = new Size(256, 104);
      panel2.TabIndex = 3;

      groupBox2.BackColor = SystemColors.Control;
      groupBox2.Controls.Add(m_dataTimeEnd);
      groupBox2.Controls.Add(m_dataTimeFrom);
      groupBox2.Controls.Add(label9);
      groupBox2.Controls.Add(label6);
      groupBox2.Location = new Point(4, 5);
      groupBox2.Name = "groupBox2";
      groupBox2.Size = new Size(234, 90);
      groupBox2.TabIndex = 3;
      groupBox2.TabStop = false;
      groupBox2.Text = "Time";

      m_dataTimeEnd.Format = DateTimePickerFormat.Custom;
      m_dataTimeEnd.Location = new Point(60, 62);
      m_dataTimeEnd.Name = "m_dataTimeEnd";
      m_dataTimeEnd.Size = new Size(168, 21);
      m_dataTimeEnd.TabIndex = 56;

      m_dataTimeFrom.Format = DateTimePickerFormat.Custom;
      m_dataTimeFrom.Location = new Point(60, 20);
      m_dataTimeFrom.Name = "m_dataTimeFrom";
      m_dataTimeFrom.Size = new Size(168, 21);
      m_dataTimeFrom.TabIndex = 55;

      label9.AutoSize = true;
      label9.Location = new Point(12, 62);
      label9.Name = "label9";
      label9.Size = new Size(23, 12);
      label9.TabIndex = 52;
      label9.Text = "To:";

      label6.AutoSize = true;
      label6.Location = new Point(11, 25);
      label6.Name = "label6";
      label6.Size = new Size(35, 12);
      label6.TabIndex = 51;
      label6.Text = "From:";

      panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      panel1.Controls.Add(groupBox1);
      panel1.Location = new Point(3, 156);
      panel1.Name = "panel1";
      panel1.Size = new Size(256, 148);
      panel1.TabIndex = 2;

      groupBox1.BackColor = SystemColors.Control;
      groupBox1.Controls.Add(m_pictureDelete);
      groupBox1.Controls.Add(selectPic_btn);
      groupBox1.Controls.Add(m_pictureDisplay);
      groupBox1.Location = new Point(4, 10);
      groupBox1.Name = "groupBox1";
      groupBox1.Size = new Size(234, 131);
      groupBox1.TabIndex = 3;
      groupBox1.TabStop = false;
      groupBox1.Text = "Search by Face Picture";

      m_pictureDelete.Image = Resources.icondelete;
      m_pictureDelete.Location = new Point(202, 20);
      m_pictureDelete.Name = "m_pictureDelete";
      m_pictureDelete.Size = new Size(21, 20);
      m_pictureDelete.TabIndex = 2;
      m_pictureDelete.TabStop = false;
      m_pictureDelete.Visible = false;
      m_pictureDelete.Click += new EventHandler(m_pictureDelete_Click);

      selectPic_btn.Location = new Point(61, 67);
      selectPic_btn.Name = "selectPic_btn";
      selectPic_btn.Size = new Size(108, 23);
      selectPic_btn.TabIndex = 1;
      selectPic_btn.Text = "Select Picture";
      selectPic_btn.UseVisualStyleBackColor = true;
      selectPic_btn.Click += new EventHandler(selectPic_btn_Click);

      m_pictureDisplay.Location = new Point(4, 20);
      m_pictureDisplay.Name = "m_pictureDisplay";
      m_pictureDisplay.Size = new Size(219, 105);
      m_pictureDisplay.SizeMode = PictureBoxSizeMode.StretchImage;
      m_pictureDisplay.TabIndex = 0;
      m_pictureDisplay.TabStop = false;

      CameraImageList.ColorDepth = ColorDepth.Depth32Bit;
      CameraImageList.ImageSize = new Size(20, 20);
      CameraImageList.TransparentColor = Color.Transparent;

      ContextMenuStrip.BackColor = Color.Transparent;
      ContextMenuStrip.Items.AddRange(new ToolStripItem[] { DeleteToolStripMenuItem });
      ContextMenuStrip.Name = "ContextMenuStrip";
      ContextMenuStrip.Size = new Size(108, 26);

      DeleteToolStripMenuItem.BackColor = Color.Transparent;
      DeleteToolStripMenuItem.ForeColor = SystemColors.Control;
      DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
      DeleteToolStripMenuItem.Size = new Size(107, 22);
      DeleteToolStripMenuItem.Text = "Delete";
      DeleteToolStripMenuItem.Click += new EventHandler(DeleteToolStripMenuItem_Click);

      AutoScaleDimensions = new SizeF(6F, 12F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(ConditionPanel);
      Name = "FenvoRoSidePanelUserControl";
      Size = new Size(285, 1109);
      ReportTypePanel.ResumeLayout(false);
      TypeGroupBox.ResumeLayout(false);
      TypeGroupBox.PerformLayout();
      CameraPanel.ResumeLayout(false);
      SelectCameraPanel.ResumeLayout(false);
      SelectCameraPanel.PerformLayout();
      CameraGroupBox.ResumeLayout(false);
      ConditionPanel.ResumeLayout(false);
      ConditionPanel.PerformLayout();
      panel2.ResumeLayout(false);
      groupBox2.ResumeLayout(false);
      groupBox2.PerformLayout();
      panel1.ResumeLayout(false);
      groupBox1.ResumeLayout(false);
      ((ISupportInitialize) m_pictureDelete).EndInit();
      ((ISupportInitialize) m_pictureDisplay).EndInit();
      ContextMenuStrip.ResumeLayout(false);
      ResumeLayout(false);
    }

    /// <summary>
    /// Signature of ConditionsChangedNotify. It receives a copy of the search parameters.
    /// </summary>
    public delegate void ConditionsChangedAlarmEvent(SearchParam struParam);

    /// <summary>
    /// Tags picker tree nodes. Only nodes tagged Camera are collected when the picker is committed.
    /// </summary>
    private enum NodeType : byte
    {
      Group = 0,
      Camera = 1,
    }

    /// <summary>
    /// Search criteria handed to subscribers. Strings carry the filter values, with "unknown" or
    /// "0" meaning a filter is off. The times are UTC strings.
    /// </summary>
    public struct SearchParam
    {
      public string similarity;
      public bool bAge;
      public string ageGroup;
      public string gender;
      public string glass;
      public string smile;
      public bool bImage;
      public Image faceImage;
      public string struStartTime;
      public string struEndTime;
      public List<Item> lstSelectedCamera;
    }
  }
}
