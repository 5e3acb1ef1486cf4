/*
 * Edits a police officer's group by laying a ComboBox over one column of a ListView row. Location
 * must run first: it records the clicked row and cell and shows the box. When a group is picked,
 * or typed and the pointer leaves, the rows already in that group are counted. At 100 or more the
 * cell reverts. Otherwise the officer's ID, name and new group are sent through
 * ConvertPackage.fnEditPoliceInfo, and then the cell shows the new group. The selected row,
 * selected cell and old name are held as fields between these calls.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using milestoneService.TransBase;
using JalroVan.Control;

namespace JalroVan
{
    /// <summary>
    /// 包含ComboBox的ListView处理类
    /// </summary>
    public class ListViewCombox
    {
        #region 全局变量

        private ListView _listView;
        private ComboBox _combox;
        /// <summary>
        /// Index of the sub-item the box edits; clicks on any other column except column 0 leave
        /// the box as it was.
        /// </summary>
        private int _showColumn;
        private ListViewItem.ListViewSubItem _selectedSubItem;
        private ListViewItem _selectedItem;
        /// <summary>
        /// Cell text at the moment the box was shown; restored when the group limit rejects a pick.
        /// </summary>
        string strOldName = "";
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="listView">表格</param>
        /// <param name="combox">下拉菜单</param>
        /// <param name="showColumn">下拉菜单显示的子项索引</param>
        public ListViewCombox(ListView listView, ComboBox combox, int showColumn)
        {
            this._listView = listView;
            this._combox = combox;
            this._showColumn = showColumn;
            this.BindComboxEvent();
        }
        #endregion

        #region 获取组合框位置
        /// <summary>
        /// 下拉菜单在容器中的位置
        /// </summary>
        public void Location(int x, int y)
        {
            // x and y are client coordinates of the list view. A click on column 0 hides the box,
            // and a click off any row changes nothing.
            ListViewItem item = _listView.GetItemAt(x, y);
            if (item != null)
            {
                ListViewItem.ListViewSubItem subItem = item.GetSubItemAt(x, y);
                if (subItem != null)
                {
                    int cols = item.SubItems.IndexOf(subItem);
                    if (cols == 0)
                    {
                        _combox.Visible = false;
                    }
                    else  if (cols == _showColumn)
                    {
                        _selectedItem = item;
                        _selectedSubItem = subItem;
                        int offset = 2;
                        Rectangle rect = _selectedSubItem.Bounds;
                        // Cell bounds are relative to the list view, so adding its Left and Top
                        // puts the box in the parent's coordinates; for example, a cell at
                        // (100,40) in a list at (10,20) gives a box at (112,62).
                        rect.X += this._listView.Left + offset;
                        rect.Y += this._listView.Top + offset;
                        // Width is the column width plus 2, and the height stays that of the cell.
                        rect.Width = this._listView.Columns[cols].Width + offset;
                       
                        if (_combox != null)
                        {
                            _combox.Bounds = rect;
                            // Showing the cell's group is no pick, so nothing is sent for it.
                            _combox.SelectedIndexChanged -= combox_SelectedIndexChanged;
                            _combox.Text = _selectedSubItem.Text;
                            _combox.SelectedIndexChanged += combox_SelectedIndexChanged;
                            _combox.Visible = true;
                            _combox.BringToFront();
                            _combox.Focus();
                            strOldName = _selectedSubItem.Text;
                        }
                    }
                }
            }
        }
        #endregion

        #region 下拉菜单事件
        /// <summary>
        /// 绑定下拉菜单事件
        /// </summary>
        private void BindComboxEvent()
        {
            if (_combox != null)
            {
                this._combox.SelectedIndexChanged += new EventHandler(combox_SelectedIndexChanged);
                this._combox.MouseLeave += new EventHandler(_combox_MouseLeave);
            }
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        void _combox_MouseLeave(object sender, EventArgs e)
        {
            // Commits the typed text only when the pointer has really left the box, since
            // MouseLeave also fires when moving onto child parts. A changed group goes through the
            // same limit and upload as a picked one.
            Point combox_point = this._combox.PointToClient(Cursor.Position);
            if (!this._combox.ClientRectangle.Contains(combox_point))
            {
                if (_selectedSubItem != null)
                {
                    if (_combox.Text != _selectedSubItem.Text)
                    {
                        combox_SelectedIndexChanged(sender, e);
                    }
                    _combox.Visible = false;
                }
            }
        }

        /// <summary>
        /// 下拉菜单选择事件
        /// </summary>
        void combox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stays null until Location has shown the box once; after that it keeps pointing at
            // the last chosen cell.
            if (_selectedSubItem != null)
            {
                //限制 100组上限
                int uGroupCount = 0;
                // Rows are counted by column 3 whatever _showColumn is, and a row whose cell
                // already shows the chosen group counts too.
                foreach (ListViewItem item in this._listView.Items)
                {
                    if (item.SubItems[3].Text == this._combox.Text)
                    {
                        uGroupCount++;
                    }
                }
                // For example, with 100 rows already showing the chosen group the count is 100, so
                // the cell gets back its old text and nothing is sent.
                if (uGroupCount>=100)
                {
                    _selectedSubItem.Text = strOldName;
                    _combox.Visible = false;
                    strOldName = "";
                    return;
                }
                ConvertPackage convert = new ConvertPackage();

                UploadPoliceInfo uploadPoliceinfoObj = new UploadPoliceInfo();
                // Column 1 supplies the ID as plain text, while the name from column 2 and the
                // group are UTF-8 encoded and then Base64 encoded, so "A" becomes "QQ==".
                uploadPoliceinfoObj.m_sPoliceID = _selectedItem.SubItems[1].Text;
                uploadPoliceinfoObj.m_szPoliceName = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_selectedItem.SubItems[2].Text));
                uploadPoliceinfoObj.m_szPoliceGroup = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_combox.Text));
                // The upload comes before the cell update, so if it throws, the cell keeps its old
                // text and the box stays visible.
                convert.fnEditPoliceInfo(uploadPoliceinfoObj);

                _selectedSubItem.Text = _combox.Text;
                _combox.Visible = false;
            }
        }
        #endregion
    }
}
