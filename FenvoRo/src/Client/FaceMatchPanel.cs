using System;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using System.Drawing;
using System.IO;

namespace FenvoRo.Client
{
    public partial class FaceMatchPanel : UserControl
    {
        /// <summary>
        /// Starts empty, so a click before the memoryStream property is set sends an empty byte
        /// array. ToArray copies the whole stream whatever its position.
        /// </summary>
        MemoryStream msFace = new MemoryStream();

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="iWidth"></param>
        public FaceMatchPanel(int iWidth)
        {
            InitializeComponent();

            // The handlers come from the plugin definition's static instances, so those must
            // already exist when a tile is constructed.
            ImageSearchNotify += new ImageSearchEvent(FenvoRoDefinition.m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance().fnHandleImageSearchEvent);
            ShowSearchPanelNotify += new ShowSearchPanelEvent(FenvoRoDefinition.m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance().fnHandleShowSearchPanelEvent);

            // resize the control
            float fChange = (float)iWidth / this.Width;
            // Scales the tile to the requested width and keeps the designer's aspect ratio. For
            // example, the 320x120 layout with iWidth 480 gives a factor of 1.5 and a height of
            // 180.
            this.Width = iWidth;
            this.Height = (int)(this.Height * fChange);
        }

        /// <summary>
        /// Set memory streams
        /// </summary>
        public MemoryStream memoryStream
        {
            set { msFace = value; }
        }

        /// <summary>
        /// Send snapshot
        /// </summary>
        public Image SnapPicture
        {
            set { snapPic.Image = value; }
        }

        /// <summary>
        /// Send face library picture
        /// </summary>
        public Image FaceLibPicture
        {
            set { libPic.Image = value; }
        }

        /// <summary>
        /// Send similarity comparison value
        /// </summary>
        public string Similarity
        {
            set { libSim.Text = value; }
        }

        /// <summary>
        /// Send face library name
        /// </summary>
        public string FaceLibName
        {
            set { labelLibName.Text = value; }
        }

        /// <summary>
        /// Send name from face library
        /// </summary>
        public string Name
        {
            set { libName.Text = value; }
        }

        /// <summary>
        /// Send gender value
        /// </summary>
        public string Gender
        {
            set { libGender.Text = value; }
        }

        /// <summary>
        /// Send age value
        /// </summary>
        public string Age
        {
            set { libAge.Text = value; }
        }

        /// <summary>
        /// Every label routes both its size and text changes to one fitting routine, so a new value
        /// or a resize refits the font.
        /// </summary>
        private void libSim_SizeChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libSim_TextChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        /// <summary>
        /// Adjust font size according to the size of control
        /// </summary>
        /// <param name="control">The control to be adjusted</param>
        private void ChangeLabelFontSize(Control control)
        {
            try
            {
                string sText = control.Text.Trim();

                //Fit width
                FontFamily fFamily = new FontFamily(control.Font.Name);
                // Rebuilds the label font in GraphicsUnit.World and keeps the same size number, so
                // the fitted size set at the end is in the same unit.
                control.Font = new Font(fFamily, control.Font.Size, control.Font.Style, GraphicsUnit.World);
                float fFontSize = control.Font.Size;
                // Measuring uses the label's own family, style and unit.
                Font ft = new Font(fFamily, fFontSize, control.Font.Style, GraphicsUnit.World);
                Graphics graph = this.CreateGraphics();
                double dWidth = graph.MeasureString(sText, ft).Width;
                // Shrinks in 0.25 steps until the text fits the label width. For example, text
                // measuring 70 in a 59-wide label drops until it measures 59 or less.
                while (control.Width < dWidth)
                {
                    fFontSize -= 0.25f;
                    ft = new Font(fFamily, fFontSize, control.Font.Style, GraphicsUnit.World);
                    dWidth = graph.MeasureString(sText, ft).Width;
                }
                // Then grows in 0.25 steps while more than 10 units of width are still spare, so
                // short text fills the label; empty text measures 0 at any size and is not grown.
                while (sText != "" && control.Width > (dWidth + 10))
                {
                    fFontSize += 0.25f;
                    ft = new Font(fFamily, fFontSize, control.Font.Style, GraphicsUnit.World);
                    dWidth = graph.MeasureString(sText, ft).Width;
                }

                //Fit height
                Font fNew = new Font(fFamily, fFontSize, control.Font.Style, GraphicsUnit.World);
                double dHeight = graph.MeasureString(sText, fNew).Height;
                // The height pass only shrinks, capping a font that the width pass grew taller
                // than the label.
                while (control.Height < dHeight)
                {
                    fFontSize -= 0.25f;
                    fNew = new Font(fFamily, fFontSize, control.Font.Style, GraphicsUnit.World);
                    dHeight = graph.MeasureString(sText, fNew).Height;
                }
                graph.Dispose();

                control.Font = new Font(fFamily, fFontSize, control.Font.Style, GraphicsUnit.World);
                // Writes back the trimmed text. If trimming changed it, TextChanged runs this
                // routine again on the same trimmed string.
                control.Text = sText;
            }
            catch (Exception)
            {
            }
        }

        private void labelLibName_SizeChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void labelLibName_TextChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libName_SizeChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libName_TextChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libGender_SizeChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libGender_TextChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libAge_SizeChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        private void libAge_TextChanged(object sender, EventArgs e)
        {
            Control control = sender as Control;
            ChangeLabelFontSize(control);
        }

        /// <summary>
        /// Delegate the sender to fnHandleImageSearchEvent of the side panel user control
        /// </summary>
        /// <param name="image">The Image object of snapshot</param>
        /// <param name="byteImage">The bytes of snapshot</param>
        public delegate void ImageSearchEvent(Image image, byte[] byteImage);
        public event ImageSearchEvent ImageSearchNotify;
        private void ImageSearchAlarm(Image image, byte[] byteImage)
        {
            // With no subscriber the click has no effect here.
            if (ImageSearchNotify != null)
                ImageSearchNotify(image, byteImage);
        }

        /// <summary>
        /// Delegate the sender to fnHandleShowSearchPanelEvent of the display user control
        /// </summary>
        public delegate void ShowSearchPanelEvent();
        public event ShowSearchPanelEvent ShowSearchPanelNotify;
        private void ShowSearchPanelAlarm()
        {
            if (ShowSearchPanelNotify != null)
                ShowSearchPanelNotify();
        }

        /// <summary>
        /// Send events to show the search panel and search by snapshot
        /// </summary>
        private void pictureFaceSearch_Click(object sender, EventArgs e)
        {
            // Shows the search panel first, then starts the image search with the snapshot image
            // and its bytes.
            ShowSearchPanelAlarm();
            Image image = snapPic.Image;
            byte[] byteImage = msFace.ToArray();
            ImageSearchAlarm(image, byteImage);
        }
    }
}
