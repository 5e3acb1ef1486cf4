/*
 * Scales a form's child controls in proportion to the container's size. The constructor reads the
 * design width and height from the container's Tag, given as "W:H". setTag then saves each
 * descendant's design geometry into its own Tag, and setControls rescales every tagged descendant
 * from those values. setTag must therefore run before setControls. setControls also switches the
 * detail and alarm-list panels between two layouts, chosen by the flag set through DetailVisble.
 */
namespace EvroVel.Module {
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// This is an adaptive layout class and can be used for any desired form.
    /// </summary>
    internal class CtrlAutoSize {
        /// <summary>
        /// Design-time size of the container, which is the denominator of both scale factors.
        /// </summary>
        private float designWidth;
        private float designHeight;
        /// <summary>
        /// Current horizontal and vertical scale factors, set by setControls and read by
        /// reSizeControls.
        /// </summary>
        private float newx;
        private float newy;
        private string alarmListTag = "";//for alarmList exchange with panelDetail
        private string alarmListTagUpdate = "";//for alarmList exchange with panelDetail

        /// <summary>
        /// True selects the layout that shows the detail panel; false hides it and lets the alarm
        /// list fill the space.
        /// </summary>
        private bool m_bFlag = true;


        /// <summary>
        /// The container's Tag must hold at least two colon-separated numbers. Convert.ToSingle
        /// parses them with the current culture.
        /// </summary>
        public CtrlAutoSize(Control controls) {
            string[] texts = controls.Tag.ToString().Split(':');
            designWidth = Convert.ToSingle(texts[0]);
            designHeight = Convert.ToSingle(texts[1]);

        }

        public void setTag(Control cons) {
            int alarmListWidth, alarmListHeight, alarmListTop,alarmListBottom;

            foreach (Control con in cons.Controls) {
                // Stores "Width:Height:Left:Top", for example "200:100:10:20". reSizeControls
                // later indexes these four positions.
                con.Tag = con.Width + ":" + con.Height + ":" + con.Left + ":" + con.Top;

                if (con.Name == "m_panelAlarmAll") {
                    alarmListWidth = con.Width;
                    alarmListHeight = con.Height;
                    alarmListTop = con.Top;
                    alarmListBottom = alarmListHeight + alarmListTop;
                    alarmListTag = con.Width + ":" + con.Height + ":" + con.Left + ":" + con.Top;
                    alarmListTagUpdate = alarmListWidth + ":" + alarmListBottom + ":" + 0 + ":" + 0;

                }

                // Recurses so that controls nested in panels also get a design-geometry tag.
                if (con.Controls.Count > 0)
                    setTag(con);
            }

        }



        private void reSizeControls(Control cons) {
            string[] scale;
            float temp;
            foreach (Control con in cons.Controls) {
                // A control with a null Tag is skipped, and so are all of its children.
                if (con.Tag != null) {
                    scale = con.Tag.ToString().Split(':');
                    // Each value is its design value times the scale factor, truncated to an int.
                    // For a design size of 800x600 resized to 1200x900, newx is 1.5, so a 200-wide
                    // control at Left 10 becomes 300 wide at Left 15.
                    temp = (Convert.ToSingle(scale[0])) * newx;
                    con.Width = (int)temp;
                    temp = (Convert.ToSingle(scale[1])) * newy;
                    con.Height = (int)temp;
                    temp = (Convert.ToSingle(scale[2])) * newx;
                    con.Left = (int)temp;
                    temp = (Convert.ToSingle(scale[3])) * newy;
                    con.Top = (int)temp;
                    if (con.Controls.Count > 0) {
                        reSizeControls(con);
                    }
                }
            }
        }


        public void setControls(Control cons, int iType) {
            // The scale factors compare the container's current size with its design size from the
            // constructor.
            newx = (cons.Width) / designWidth;
            newy = (cons.Height) / designHeight;
            bool bEnable = false;
            //Resume when all controls are displayed
            foreach (Control con in cons.Controls)
            {
                // A hidden detail panel is briefly shown and the alarm panel undocked. With Fill
                // docking, WinForms would override the explicit size that reSizeControls assigns.
                if (con.Name == "m_panelDetail" && !con.Visible)
                {
                    bEnable = true;
                    foreach (Control con2 in cons.Controls)
                    {
                        if (con2.Name == "m_panelAlarmAll")
                        {
                            con2.Dock = DockStyle.None;
                        }
                    }
                    con.Visible = true;
                }
            }
            
            // Rescales every tagged descendant while the panels are in their undocked state.
            reSizeControls(cons);
            //Hide uncertain controls and set their layout
            if (bEnable)
            {
                // Restores the hidden state of the detail panel and the Fill docking of the alarm
                // panel from before the rescale.
                foreach (Control con in cons.Controls)
                {
                    if (con.Name == "m_panelDetail")
                    {
                        con.Visible = false;
                    }
                    foreach (Control con2 in cons.Controls)
                    {
                        if (con2.Name == "m_panelAlarmAll")
                        {
                            con2.Dock = DockStyle.Fill;
                        }
                    }
                }
            }
            
            // Layout 1 shows the detail panel beside the alarm list, which keeps its scaled,
            // undocked geometry.
            if (m_bFlag)//layout1
            {
                foreach (Control con in cons.Controls)
                {
                    if ((con.Name == "m_panelDetail" && ! con.Visible))
                    {
                        foreach (Control con2 in cons.Controls)
                        {
                            if (con2.Name == "m_panelAlarmAll")
                            {
                                con2.Dock = DockStyle.None;
                            }
                        }
                        con.Visible = true;
                    }


                }
            }
            else//layout2
            {
                // Layout 2 hides the detail panel and docks the alarm list to fill the container.
                foreach (Control con in cons.Controls)
                {
                    if (con.Name == "m_panelDetail" )
                    {
                        con.Visible = false;
                    }
                    foreach (Control con2 in cons.Controls)
                    {
                        if (con2.Name == "m_panelAlarmAll")
                        {
                            con2.Dock = DockStyle.Fill;
                        }
                    }
                }

            }


        }


        /// <summary>
        /// Invoke this member function to change the layout
        /// </summary>
        /// <param name="bFlag"></param>
        public void DetailVisble(bool bFlag)
        {
            // The new layout only takes effect on the next call to setControls.
            m_bFlag = bFlag;
        }


    }
}
