/*
 * The constructor builds the whole dialog, using the given text both as the window title and as
 * the centred label. It sits in a fixed 320 by 130 client area, opens in the centre of the screen
 * and stays out of the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValdeNix.Module.MainForm.MyMessageForm
{
    /// <summary>
    /// A modal message box in the plug-in's dark style: the text and an OK button that closes it.
    /// </summary>
    public class MessageForm : Form
    {
        private Label m_textLabel = new Label();
        private Button m_okBtn = new Button();

        public MessageForm(string text)
        {
            this.Text = text;
            this.BackColor = Color.FromArgb(40, 40, 40);
            this.ClientSize = new Size(320, 130);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            m_textLabel.Text = text;
            m_textLabel.ForeColor = Color.White;
            m_textLabel.TextAlign = ContentAlignment.MiddleCenter;
            // Within the 320-wide client area the label spans x 10 to 310, leaving a 10 pixel
            // margin on each side.
            m_textLabel.SetBounds(10, 10, 300, 70);
            m_okBtn.Text = "OK";
            m_okBtn.ForeColor = Color.White;
            m_okBtn.FlatStyle = FlatStyle.Flat;
            // With this DialogResult, a click closes a form shown by ShowDialog and returns OK.
            m_okBtn.DialogResult = DialogResult.OK;
            // The button spans x 120 to 200, so its centre at 160 is the middle of the 320-wide
            // client area.
            m_okBtn.SetBounds(120, 90, 80, 28);
            this.Controls.Add(m_textLabel);
            this.Controls.Add(m_okBtn);
            // This makes Enter act as a click on OK.
            this.AcceptButton = m_okBtn;
        }
    }
}
