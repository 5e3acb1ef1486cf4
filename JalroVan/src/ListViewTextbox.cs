/*
 * Edits one column of a ListView in place with a TextBox that is placed over the clicked cell.
 * Location shows the box only when the m_eventListviewItem subscriber returns true for the row.
 * When the box loses focus it is hidden, the text and row go to m_eventTextLeave, and only then is
 * the text written into the cell. Both events are invoked without a null check, so they need
 * subscribers: Location needs one before it is called, and without a leave subscriber the cell is
 * never updated.
 */
using System.Windows.Forms;
using System.Drawing;
using System;

namespace JalroVan
{
    public class ListViewTextbox
    {
        /// <summary>
        /// Raised with the edited text and its row before the cell is written.
        /// </summary>
        public event CbTextLeaveCallBack m_eventTextLeave;    
        /// <summary>
        /// Its return value decides whether the row may be edited; with several subscribers, only
        /// the last one's result counts.
        /// </summary>
        public event CbItemCallBack m_eventListviewItem;
        #region 全局变量

        private ListView _listView;
        private TextBox _textBox;
        private int _showColumn;
        private ListViewItem.ListViewSubItem _selectedSubItem;
        private ListViewItem _item;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="listView">表格</param>
        /// <param name="textBox">编辑文本框</param>
        /// <param name="showColumn">文本框显示的子项索引</param>
        public ListViewTextbox(ListView listView, TextBox textBox, int showColumn)
        {
            this._listView = listView;
            this._textBox = textBox;
            this._showColumn = showColumn;
            this.BindTextboxEvent();
        }
        #endregion

        #region 获取文本框位置
        public void Location(int x, int y)
        {
            // The row and cell fields are overwritten on every hit, including clicks on columns
            // the box does not edit.
            _item = this._listView.HitTest(x, y).Item;
            if (_item != null)
            {
                _selectedSubItem = _item.GetSubItemAt(x, y);
                if (_selectedSubItem != null)
                {
                    int cols = _item.SubItems.IndexOf(_selectedSubItem);
                    if (cols == 0)
                    {
                        _textBox.Visible = false;
                    }
                    else if (cols == _showColumn)
                    {
                        int offset = 2;
                        Rectangle rect = _selectedSubItem.Bounds;
                        rect.X += this._listView.Left + offset;
                        rect.Y += this._listView.Top + offset;
                        // The height comes from SmallImageList, so an image list must be set; for
                        // example, 20-pixel images give an 18-pixel box, and the width is the
                        // column width minus 2.
                        rect.Width = this._listView.Columns[cols].Width - offset;
                        rect.Height = this._listView.SmallImageList.ImageSize.Height - offset;
                        // The subscriber can veto the edit, and then the box stays as it was.
                        if (_textBox != null && m_eventListviewItem(_item))
                        {
                            _textBox.Bounds = rect;
                            _textBox.Text = _selectedSubItem.Text;
                            _textBox.Visible = true;
                            _textBox.BringToFront();
                            _textBox.Focus();
                        }
                    }
                }
            }
        }
        #endregion

        #region 文本框离开事件
        /// <summary>
        /// 绑定编辑文本框事件
        /// </summary>
        private void BindTextboxEvent()
        {
            if (_textBox != null)
            {
                this._textBox.Leave += new EventHandler(textbox_Leave);
            }
        }
        /// <summary>
        /// 编辑文本框离开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textbox_Leave(object sender, EventArgs e)
        {
            if (_selectedSubItem != null)
            {
                try
                {
                    // The box is hidden first, so it disappears even if the callback fails.
                    _textBox.Visible = false;
                    // If the callback throws, the cell write below is skipped and the exception is
                    // swallowed, leaving the cell unchanged.
                    m_eventTextLeave(_textBox.Text, _item);
                    _selectedSubItem.Text = _textBox.Text;
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
