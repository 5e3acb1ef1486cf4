/*
 * Plays back recorded video for the selected police officer, one JPEG frame at a time, in a
 * picture box above a button row and a timeline. The UI thread handles the buttons, speed menu and
 * timeline. It uses UpdateCurVideoInfo to pick a recording sequence from the timeline's cache,
 * stores that camera in m_userSelectedNewlyChannel together with the sequence bounds, and sends
 * Goto and PlayForward or PlayReverse commands to a playback controller. Time indications from
 * that controller, and timeline clicks, land in m_nextToRecvImageTime. A worker thread polls these
 * fields, opens a JPEGVideoSource, fetches the frame at or before each wanted time, and passes it
 * to ShowJPEG, which draws it on the UI thread. m_bIsRequestInHandleing keeps at most one frame in
 * flight, and MyClose must be called to end the worker.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;
using HChatSDK.PoliceEntitys;
using System.Threading;
using System.Runtime.InteropServices;

using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform;
using ValdeNix.Module.MainForm.MyMessageForm;
using ValdeNix.Resources;
using ValdeNix.Client;
using NorteTia.Data;
using Message = VideoOS.Platform.Messaging.Message;


namespace ValdeNix.Module.MainForm.Playback
{
    public partial class PlaybackForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Identifies the playback controller created for this form; all commands are sent to it,
        /// and only time indications whose sender matches it are acted on.
        /// </summary>
        FQID m_objPlaybackController;
        /// <summary>
        /// Token returned by RegisterReceiver, kept so Dispose can unregister the same receiver.
        /// </summary>
        object m_objPlaybackTimeReceiver = null;
        /// <summary>
        /// Play state held as a string and compared with "Stop", "Forward" and "Reverse"; any other
        /// value makes UpdateCurVideoInfo return false.
        /// </summary>
        public string m_enumPlayMode = "Stop";
        /// <summary>
        /// Speed sent with PlayForward and PlayReverse; ChangeSpeed sets it from the menu values
        /// 0.25 to 16.
        /// </summary>
        double m_dwPlaySpeed = 1.0;
        /// <summary>
        /// Times of the last frame drawn. The worker drops a requested time that lies strictly
        /// between PreviousTime and NextTime, and in Stop mode the object is also sent to the
        /// controller as device information.
        /// </summary>
        private PlaybackTimeInformationData m_curPlaybackTimeInformationData = null;
        private enum MyPlayCommand
        {
            None,
            Start,
            End,
            NextSequence,
            PrevSequence,
            NextFrame,
            PrevFrame
        };
        /// <summary>
        /// Camera the worker's open source reads from. The worker sets it when opening,
        /// CloseCurPlayChannel clears it, and while it is null ShowJPEG draws nothing.
        /// </summary>
        Item m_curPlayingChannel = null;

        /// <summary>
        /// Hand-off from the UI thread to the worker: a non-null value asks the worker to close any
        /// open source and open one for this camera. Each catch block in the worker writes it back
        /// to retry the same camera.
        /// </summary>
        Item m_userSelectedNewlyChannel = null;

        /// <summary>
        /// Time of the frame now shown; TimeChangedHandler ignores requests for this time, and
        /// ShowJPEG skips frames that carry it.
        /// </summary>
        DateTime m_curShowImageTime = DateTime.MinValue;

        MyPlayCommand m_enumNextCommand = MyPlayCommand.None;

        /// <summary>
        /// Set only by MyClose; the worker tests it once per pass, then closes its source and ends.
        /// </summary>
        private bool m_bExitRecvThread = false;
        Thread m_objRecvThread = null;


        /// <summary>
        /// True from the moment the worker hands a frame to ShowJPEG until the UI thread has
        /// handled it. The worker fetches no new time while it is set, so frames never pile up in
        /// the message queue.
        /// </summary>
        bool m_bIsRequestInHandleing = false;

        /// <summary>
        /// szPoliceID being null means no officer is chosen; isSelectedPolice then blocks play and
        /// date changes.
        /// </summary>
        public ValdeNixViewItemUserControl.PoliceInfo m_struCurSelectedPoliceInfo = new ValdeNixViewItemUserControl.PoliceInfo();
        /// <summary>
        /// Builds the controls, places the timeline, creates the controller, registers for its time
        /// messages and starts the worker, in that order, so the worker only runs once everything
        /// it touches exists.
        /// </summary>
        public PlaybackForm()
        {
            InitializeComponent();

            this.BackColor = Color.Black;


            splitContainer1.Panel1.BackColor = Color.Black;
            splitContainer1.Panel2.BackColor = Color.Black;
            splitContainer3.Panel1.BackColor = Color.Black;
            splitContainer3.Panel2.BackColor = Color.Black;

            // Keeps the lower panel about 90 pixels high, whatever the form height;
            // splitContainer1_Panel1_SizeChanged repeats this on resize.
            splitContainer1.SplitterDistance = splitContainer1.Height - 90;

            // The top 30 pixels of the lower panel hold the button row, and the rest goes to the
            // timeline.
            splitContainer3.SplitterDistance = 30;

            startAndStopBtn.Image = Resource.icon_play_5;
            ForwardBtn.Image = Resource.icon_play_4;
            ReverseBtn.Image = Resource.icon_play_6;

            m_objTimeLineUserControl.BackColor = Color.Transparent;
            m_objTimeLineUserControl.Name = "timeLineUserControl";
            m_objTimeLineUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // Setting Parent adds the timeline to the lower half of splitContainer3, below the
            // buttons.
            m_objTimeLineUserControl.Parent = this.splitContainer3.Panel2;

            toolTip.SetToolTip(this.ReverseBtn, "Reverse Play");
            toolTip.SetToolTip(this.startAndStopBtn, "Stop");
            toolTip.SetToolTip(this.ForwardBtn, "Play");
            toolTip.SetToolTip(this.bigBtn, "Zoom In Timeline");
            toolTip.SetToolTip(this.smallBtn, "Zoom Out Timeline");

            m_objPlaybackController = ClientControl.Instance.GeneratePlaybackController();
            // Time indications from the controller feed TimeChangedHandler, which the worker
            // thread turns into frame fetches. Dispose unregisters it.
            m_objPlaybackTimeReceiver = EnvironmentManager.Instance.RegisterReceiver(PlaybackTimeChangedHandler, new MessageIdFilter("SmartClient.PlaybackCurrentTimeIndication"));

            // A thread made this way is a foreground thread, so it keeps running, and keeps the
            // process alive, until MyClose sets the exit flag.
            m_objRecvThread = new System.Threading.Thread(new System.Threading.ThreadStart(JPEGRecvThread));
            m_objRecvThread.Start();

            // Gives the timeline a reference back to this form.
            m_objTimeLineUserControl.SetPlaybackForm(this);
        }
        /// <summary>
        /// Only raises the flag. The worker ends after its current pass, which can include a 3
        /// second error wait, and then closes the source itself.
        /// </summary>
        public void MyClose()
        {
            m_bExitRecvThread = true;
        }
        /// <summary>
        /// Timeline clicks go through the same pending-time slot as controller indications, so the
        /// worker fetches the clicked frame; SetCurSelectedPoliceInfo subscribes this handler.
        /// </summary>
        void TimeLineUserControl_MouseSetTimeEvent(object sender, System.EventArgs e)
        {
            DateTime clickTime = ((TimeEventArgs)e).Time;
            
            TimeChangedHandler(clickTime);
        }


        // PlaybackCurrentTimeIndication message
        object PlaybackTimeChangedHandler(Message message, FQID dest, FQID sender)
        {
            // Messages from other controllers are ignored. Null is returned because no reply is
            // sent.
            if (m_objPlaybackController.EqualGuids(sender))
            {
                DateTime timeLineTime = (DateTime)message.Data;

                timeLineTime.ToLocalTime();

                TimeChangedHandler(timeLineTime);

                // Moves the timeline cursor along with the controller's reported time.
                m_objTimeLineUserControl.SetShowTime(timeLineTime);
            }

            return null;
        }

        /// <summary>
        /// Pending-time slot, written on the UI thread and read and reset to MinValue by the
        /// worker. MinValue means nothing is pending. Only the latest time is kept, so rapid
        /// indications overwrite each other and frames in between are skipped.
        /// </summary>
        DateTime m_nextToRecvImageTime = DateTime.MinValue;
        void TimeChangedHandler(DateTime time)
        {
            // A request for the frame already on screen is dropped.
            if (m_curShowImageTime != time)
            {
                m_nextToRecvImageTime = time;
            }
        }

        /// <summary>
        /// Created, queried and closed only inside JPEGRecvThread; other threads only raise flags
        /// that ask for changes.
        /// </summary>
        JPEGVideoSource m_objJPEGVideoSource = null;

        /// <summary>
        /// Raised by CloseCurPlayChannel; the worker closes the source at the start of its next
        /// pass and lowers the flag.
        /// </summary>
        bool m_bIsCloseCurVideoSource = false;
        /// <summary>
        /// Each pass handles, in this order, a close request, a camera switch, an error wait and a
        /// pending time. When there is nothing to fetch, it sleeps 10 ms.
        /// </summary>
        void JPEGRecvThread()
        {
            object lockObject = null;
            // Persists across passes: while it is true, every pass waits 3 seconds and skips time
            // fetches. Only a successful reopen of the camera lowers it again.
            bool bIsErrorHappened = false;
            while (!m_bExitRecvThread)
            {
                if (m_bIsCloseCurVideoSource == true)
                {
                    if (m_objJPEGVideoSource != null)
                    {
                        m_objJPEGVideoSource.Close();
                        m_objJPEGVideoSource = null;
                    }
                    m_bIsCloseCurVideoSource = false;
                }


                if (m_userSelectedNewlyChannel != null)
                {
                    if (m_objJPEGVideoSource != null)
                    {
                        m_objJPEGVideoSource.Close();
                        m_objJPEGVideoSource = null;
                    }
                    // The camera is copied so the compare-exchange below can tell whether the UI
                    // thread chose another camera during the open.
                    Item openingChannel = m_userSelectedNewlyChannel;
                    m_curPlayingChannel = openingChannel;
                    m_objJPEGVideoSource = new JPEGVideoSource(m_curPlayingChannel);
                    try
                    {
                        m_objJPEGVideoSource.Init();
                        JPEGData jpegData = null;
                        // The first frame comes from the timeline time if it lies inside the
                        // sequence, otherwise from the sequence start; Reverse below uses the
                        // sequence end. Example: for a 10:00–10:05 sequence, a timeline at 10:02
                        // fetches at or before 10:02, and one at 09:50 fetches at or before 10:00.
                        if (m_enumPlayMode == "Forward")
                        {
                            bool lockTaken = false;
                            try
                            {
                                Monitor.Enter(lockObject = m_csObj, ref lockTaken);
                                // MinValue means no sequence has been chosen yet, so no frame is
                                // fetched and the screen is blanked below.
                                if (m_newVideoStartTime != DateTime.MinValue)
                                {
                                    if (m_bIsTimeLineInVideo == true)
                                    {
                                        DateTime getTime = m_objTimeLineUserControl.GetTimeLineTime().ToUniversalTime();
                                        jpegData = m_objJPEGVideoSource.GetAtOrBefore(getTime) as JPEGData;
                                    }
                                    else
                                    {
                                        jpegData = m_objJPEGVideoSource.GetAtOrBefore(m_newVideoStartTime) as JPEGData;
                                    }
                                       
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(lockObject);
                            }
                            
                        }
                        else if (m_enumPlayMode == "Reverse")
                        {
                            bool lockTaken = false;
                            try
                            {
                                Monitor.Enter(lockObject = m_csObj, ref lockTaken);
                                if (m_newVideoEndTime != DateTime.MinValue)
                                {
                                    if (m_bIsTimeLineInVideo == true)
                                    {
                                        DateTime getTime = m_objTimeLineUserControl.GetTimeLineTime().ToUniversalTime();
                                        jpegData = m_objJPEGVideoSource.GetAtOrBefore(getTime) as JPEGData;
                                    }
                                    else
                                    {
                                        jpegData = m_objJPEGVideoSource.GetAtOrBefore(m_newVideoEndTime) as JPEGData;
                                    }

                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(lockObject);
                            }
                        }
                        // A first frame is handed to the UI thread. In Stop mode, or when nothing
                        // is found, the picture is cleared to black instead.
                        if (jpegData != null)
                        {
                            // Raised before the hand-off so the pending-time branch waits until
                            // ShowJPEG has drawn this frame.
                            m_bIsRequestInHandleing = true;
                            ShowJPEG(jpegData);
                        }
                        else
                        {
                            ShowError("");
                        }

                        // Cleared only after a successful open, and only if no other channel was
                        // chosen meanwhile. On failure the catch re-arms it with the current
                        // channel, and the 3 second sleep below turns that into a retry loop.
                        Interlocked.CompareExchange(ref m_userSelectedNewlyChannel, null, openingChannel);
                        bIsErrorHappened = false;
                    }
                    catch (System.Exception exc)
                    {
                        // Lost connections get a fixed message; any other failure shows the
                        // exception text.
                        if (exc is VideoOS.Platform.CommunicationMIPException)
                            ShowError("Connection lost to server ...");
                        else
                            ShowError(exc.Message);

                        bIsErrorHappened = true;

                        m_objJPEGVideoSource.Close();
                        m_objJPEGVideoSource = null;

                        // Re-arms the switch for the same camera, so the next pass after the 3
                        // second wait tries to reopen it.
                        m_userSelectedNewlyChannel = m_curPlayingChannel;
                    }
                }

                // Stops a failing open from being retried in a tight loop.
                if (bIsErrorHappened == true)
                {
                    System.Threading.Thread.Sleep(3000);
                    continue;
                }

                // A time is fetched only when one is pending, no frame is awaiting drawing and a
                // source is open; otherwise the worker idles.
                if (m_nextToRecvImageTime != DateTime.MinValue && m_bIsRequestInHandleing == false
                    && m_objJPEGVideoSource != null)
                {
                    bool bIsAutoPlaying = false;
                    // Example: if the shown frame's previous time is 1.0 s and its next time is
                    // 1.2 s, a request for 1.1 s is dropped. A request for exactly 1.2 s is
                    // fetched, because both bounds are exclusive.
                    if (m_curPlaybackTimeInformationData != null
                        && m_curPlaybackTimeInformationData.PreviousTime < m_nextToRecvImageTime
                        && m_curPlaybackTimeInformationData.NextTime > m_nextToRecvImageTime)
                    {
                        bIsAutoPlaying = true;
                    }
                    if (bIsAutoPlaying == true)
                    {
                        m_bIsRequestInHandleing = false;
                        m_nextToRecvImageTime = DateTime.MinValue;
                    }
                    else
                    {
                        // The slot is cleared before the fetch, so a time written during a slow
                        // fetch stays pending for the next pass.
                        DateTime needToRecvTime = m_nextToRecvImageTime;
                        m_nextToRecvImageTime = DateTime.MinValue;
                        try
                        {
                            if (needToRecvTime.Kind != DateTimeKind.Local)
                                needToRecvTime.ToLocalTime();
                            // The source is queried in UTC. Local times are converted, and times
                            // of any other Kind are passed as they are.
                            DateTime serverTime = (needToRecvTime.Kind == DateTimeKind.Local) ? needToRecvTime.ToUniversalTime() : needToRecvTime;
                            JPEGData jpegData = m_objJPEGVideoSource.GetAtOrBefore(serverTime) as JPEGData;

                            // A null frame leaves the flag down, so the next pending time can be
                            // fetched right away.
                            if (jpegData != null)
                            {
                                m_bIsRequestInHandleing = true;
                                ShowJPEG(jpegData);
                            }

                        }
                        catch (System.Exception exc)
                        {
                            if (exc is VideoOS.Platform.CommunicationMIPException)
                                ShowError("Connection lost to server ...");
                            else
                                ShowError(exc.Message);

                            bIsErrorHappened = true;

                            // Same recovery as a failed open: the source is closed and a reopen of
                            // the current camera is queued behind the 3 second wait.
                            m_objJPEGVideoSource.Close();
                            m_objJPEGVideoSource = null;

                            m_userSelectedNewlyChannel = m_curPlayingChannel;
                        }
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(10);
                }
            }

            // Runs once, after MyClose; the source is released on the thread that used it.
            if (m_objJPEGVideoSource != null)
            {
                m_objJPEGVideoSource.Close();
                m_objJPEGVideoSource = null;
            }
            EnvironmentManager.Instance.Log("ValdeNix", true, "JPEGRecvThread", "exit");
        }

        delegate void ShowEventDelegate(VideoOS.Platform.Data.JPEGData jpegData);
        /// <summary>
        /// BeginInvoke does not wait for the UI thread, so the worker is held back by
        /// m_bIsRequestInHandleing instead. On the UI thread this method draws the frame, records
        /// its times, hands over to the next sequence when needed, and always lowers the flag at
        /// the end, even for skipped frames.
        /// </summary>
        private void ShowJPEG(JPEGData jpegData)
        {
            if (this.InvokeRequired)
            {
                // The worker can outlive the window by one pass; its frame is then dropped.
                if (this.IsHandleCreated)
                {
                    ShowEventDelegate d = new ShowEventDelegate(ShowJPEG);
                    this.BeginInvoke(d, new object[] { jpegData });
                }
            }
            else
            {
                if (jpegData.DateTime != m_curShowImageTime)
                {
                    if (m_curPlayingChannel != null)
                    {

                        // show image
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(jpegData.Bytes);
                        Bitmap bm = new Bitmap(ms);
                        // The frame is scaled to the picture box whenever sizes differ. A
                        // same-size frame is shown unscaled. The frame shown before is released.
                        Image oldImage = pictureBox.Image;
                        // The frame is stretched to the box without keeping its aspect ratio; for
                        // example, a 1280x720 frame in a 674x482 box becomes a 674x482 copy, and
                        // the decoded original is freed.
                        if (bm.Width != pictureBox.Width || bm.Height != pictureBox.Height)
                        {
                            pictureBox.Image = new Bitmap(bm, pictureBox.Size);
                            bm.Dispose();
                        }
                        else
                            pictureBox.Image = bm;
                        if (oldImage != null)
                            oldImage.Dispose();
                        Rectangle rectangle = jpegData.CroppingDefined;

                        ms.Close();
                        ms.Dispose();

                        // These times drive the worker's skip test and, in Stop mode, the timeline
                        // update below.
                        m_curPlaybackTimeInformationData = new PlaybackTimeInformationData();
                        m_curPlaybackTimeInformationData.Item = m_curPlayingChannel.FQID;
                        m_curPlaybackTimeInformationData.CurrentTime = jpegData.DateTime;
                        m_curPlaybackTimeInformationData.NextTime = jpegData.NextDateTime;
                        m_curPlaybackTimeInformationData.PreviousTime = jpegData.PreviousDateTime;

                        // Example: a sequence ends at 10:05:00 and the frame is at 10:04:59.6, a
                        // gap of 0.4 s, which is under 0.5 s. The timeline moves to 10:05:00.1,
                        // and UpdateCurVideoInfo picks the nearest sequence starting after that
                        // time, if there is one, for the worker to open on its next pass.
                        if (m_enumPlayMode == "Forward")
                        {
                            if (m_newVideoEndTime.ToUniversalTime() - jpegData.DateTime < TimeSpan.FromSeconds(0.5))
                            {
                                m_objTimeLineUserControl.SetShowTime(m_newVideoEndTime.AddSeconds(0.1));
                                UpdateCurVideoInfo();
                            }
                        }
                        else if (m_enumPlayMode == "Reverse")
                        {
                            // Mirror of the Forward case: within 0.5 s of the sequence start, the
                            // timeline moves 0.1 s before it, and UpdateCurVideoInfo picks the
                            // nearest sequence ending before that time.
                            if (jpegData.DateTime - m_newVideoStartTime.ToUniversalTime() < TimeSpan.FromSeconds(0.5))
                            {
                                m_objTimeLineUserControl.SetShowTime(m_newVideoStartTime.AddSeconds(-0.1));
                                UpdateCurVideoInfo();
                            }
                        }
                        else
                        {
                            // update timeline
                            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackDeviceInformation",m_curPlaybackTimeInformationData), m_objPlaybackController);
                        }

                        // Recorded before the Goto below. If the controller reports this time
                        // back, TimeChangedHandler finds it equal and does not fetch the same
                        // frame again.
                        m_curShowImageTime = jpegData.DateTime;

                        // When stopped, a frame chosen by a timeline click also moves the
                        // controller's position to that frame's time.
                        if (m_enumPlayMode == "Stop")
                        {
                            PlaybackCommandData pcd = new PlaybackCommandData();
                            pcd.Command = "Goto";
                            pcd.DateTime = jpegData.DateTime;
                            // update playback controller
                            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand", pcd), m_objPlaybackController);
                        }

                    }
                }

                // Lowered last, after all UI work for this frame, so the worker's next fetch
                // cannot overtake it.
                m_bIsRequestInHandleing = false;
            }
        }
        delegate void ShowErrorDelegate(string errorText);
        /// <summary>
        /// Can be called from any thread. It draws the text in white at (200, 240) on a black
        /// 640x480 image, then stretches that image to the picture box. An empty string gives a
        /// plain black screen, which the rest of the form uses to clear the view.
        /// </summary>
        public void ShowError(string errorText)
        {
            if ((this.InvokeRequired))
            {
                if (this.IsHandleCreated)
                {
                    ShowErrorDelegate d = new ShowErrorDelegate(ShowError);
                    this.BeginInvoke(d, new object[] { errorText });
                }
            }
            else
            {
                Bitmap bm = new Bitmap(640, 480);
                Graphics g = Graphics.FromImage(bm);
                g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, bm.Width, bm.Height);
                g.DrawString(errorText, new Font(System.Drawing.FontFamily.GenericMonospace, 12), System.Drawing.Brushes.White, new PointF(200, 240));
                g.Dispose();
                pictureBox.Image = new Bitmap(bm, pictureBox.Size);
                bm.Dispose();
            }
        }

        /// <summary>
        /// Asks the worker to close its source, stops playback, which blocks this thread for 500 ms
        /// inside stopBtn_Click, and blanks the picture. Clearing m_curPlayingChannel makes
        /// ShowJPEG drop any frame still queued.
        /// </summary>
        private void CloseCurPlayChannel()
        {
            m_bIsCloseCurVideoSource = true;
            stopBtn_Click(null, null);
            pictureBox.Image = new Bitmap(100, 60);
            m_curPlayingChannel = null;
        }
        /// <summary>
        /// Starts over for a newly chosen officer: it passes the officer to the timeline, closes
        /// the current camera, empties the cached recordings, reloads the camera list and moves the
        /// timeline to now.
        /// </summary>
        public void SetCurSelectedPoliceInfo(ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
            m_struCurSelectedPoliceInfo = struPoliceInfo;
            ShowError("");

            m_objTimeLineUserControl.SetCurSelectedPoliceInfo(struPoliceInfo);
            CloseCurPlayChannel();
            
            m_objTimeLineUserControl.ClearCacheRecordings();
            m_objTimeLineUserControl.SetListItem(MilestoneDataInteraction.GetInstance().GetCameras());
            m_objTimeLineUserControl.SetShowTime(DateTime.Now);
            m_objTimeLineUserControl.MouseSetTimeEvent += new EventHandler(TimeLineUserControl_MouseSetTimeEvent);
        }
        /// <summary>
        /// Besides returning false when no officer is chosen, it also shows a message in the
        /// picture box and writes it to the log.
        /// </summary>
        public bool isSelectedPolice()
        {
            if (m_struCurSelectedPoliceInfo.szPoliceID == null)
            {
                ShowError("No police officer selected ");
                EnvironmentManager.Instance.Log("ValdeNix", true, "isSelectedPolice", "No police officer selected");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Also called with null arguments from CloseCurPlayChannel. It sends PlayStop, sets the
        /// environment's mode to ClientSetup, returns the form to Stop, waits 500 ms on the calling
        /// thread and blanks the screen.
        /// </summary>
        private void stopBtn_Click(object sender, EventArgs e)
        {
            PlaybackCommandData pcd = new PlaybackCommandData();
            pcd.Command = "PlayStop";
            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand",pcd), m_objPlaybackController);
            EnvironmentManager.Instance.Mode = VideoOS.Platform.Mode.ClientSetup;

            m_enumPlayMode = "Stop";

            Thread.Sleep(500);

            this.ShowError("");
        }
        /// <summary>
        /// Labels the button with the speed, for example 0.5 gives "0.5 x". During playback it
        /// reruns that direction's click, so Goto and Play are sent again with the new speed; when
        /// stopped, the speed only takes effect on the next play.
        /// </summary>
        private void ChangeSpeed(double dwSpeed)
        {
            m_dwPlaySpeed = dwSpeed;
            this.SpeedBtn.Text = dwSpeed + " x";
            if (m_enumPlayMode == "Forward")
            {
                ForwardBtn_Click(new object(), new EventArgs());
            }
            else if (m_enumPlayMode == "Reverse")
            {
                ReverseBtn_Click(new object(), new EventArgs());
            }
        }
        /// <summary>
        /// Forward is set before UpdateCurVideoInfo because that method picks its sequence by mode.
        /// Goto is sent before PlayForward so play starts at the timeline time when that lies
        /// inside the sequence, and otherwise at the sequence start. If no sequence fits, the form
        /// returns to Stop.
        /// </summary>
        private void ForwardBtn_Click(object sender, EventArgs e)
        {
            if (isSelectedPolice() == false)
            {
                return;
            }
            m_enumPlayMode = "Forward";
            // forward
            if (UpdateCurVideoInfo() == true)
            {
                DateTime needToGotoTime = m_newVideoStartTime.ToUniversalTime();
                bool lockTaken = false;
                object lockObject = null;
                try
                {
                    Monitor.Enter(lockObject = m_csObj, ref lockTaken);
                    if (m_bIsTimeLineInVideo == true)
                    {
                        needToGotoTime = m_objTimeLineUserControl.GetTimeLineTime().ToUniversalTime();
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(lockObject);
                }
                PlaybackCommandData pcd = new PlaybackCommandData();
                pcd.Command = "Goto";
                pcd.DateTime = needToGotoTime;
                EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand", pcd), m_objPlaybackController);

                PlaybackCommandData fpcd = new PlaybackCommandData();
                fpcd.Command = "PlayForward";
                fpcd.Speed = m_dwPlaySpeed;
                EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand", fpcd), m_objPlaybackController);
            }
            else
            {
                m_enumPlayMode = "Stop";
            }
        }
        /// <summary>
        /// Mirror of ForwardBtn_Click: playback starts from the timeline time inside the sequence,
        /// or else from the sequence end, and then runs backwards at the current speed.
        /// </summary>
        private void ReverseBtn_Click(object sender, EventArgs e)
        {
            if (isSelectedPolice() == false)
            {
                return;
            }
            m_enumPlayMode = "Reverse";

            if (UpdateCurVideoInfo() == true)
            {
                DateTime needToGotoTime = m_newVideoEndTime.ToUniversalTime();
                bool lockTaken = false;
                object lockObject = null;
                try
                {
                    Monitor.Enter(lockObject = m_csObj, ref lockTaken);
                    if (m_bIsTimeLineInVideo == true)
                    {
                        needToGotoTime = m_objTimeLineUserControl.GetTimeLineTime().ToUniversalTime();
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(lockObject);
                }
                PlaybackCommandData pcd = new PlaybackCommandData();
                pcd.Command = "Goto";
                pcd.DateTime = needToGotoTime;
                EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand", pcd), m_objPlaybackController);

                PlaybackCommandData rpcd = new PlaybackCommandData();
                rpcd.Command = "PlayReverse";
                rpcd.Speed = m_dwPlaySpeed;
                EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand", rpcd), m_objPlaybackController);
            }
            else
            {
                m_enumPlayMode = "Stop";
            }
        }

        /// <summary>
        /// True when the timeline time lies inside the chosen sequence; playback and the worker's
        /// first fetch then start there instead of at a sequence edge.
        /// </summary>
        bool m_bIsTimeLineInVideo = false;
        /// <summary>
        /// Bounds of the chosen sequence. While the start is MinValue, the worker's open fetches no
        /// frame.
        /// </summary>
        DateTime m_newVideoStartTime = DateTime.MinValue;
        DateTime m_newVideoEndTime = DateTime.MinValue;
        /// <summary>
        /// Locked around writes and reads of m_bIsTimeLineInVideo, and in the worker around reads
        /// of the bounds.
        /// </summary>
        object m_csObj = new object();
        /// <summary>
        /// Chooses a cached sequence by mode, finds the camera whose Name equals the sequence's
        /// EventHeader.Name (first match wins), and queues it for the worker. It returns false when
        /// the cache is empty, no sequence qualifies, no camera name matches or the mode is
        /// unknown.
        /// </summary>
        bool UpdateCurVideoInfo()
        {
            m_bIsTimeLineInVideo = false;

            Collection<SequenceData> sequenceDatas = m_objTimeLineUserControl.GetCacheRecordings();
            if (sequenceDatas.Count == 0)
            {
                ShowError("No video found.");
                return false;
            }

            DateTime timeLineTime = m_objTimeLineUserControl.GetTimeLineTime();
            DateTime serverTime = timeLineTime.ToUniversalTime();

            int nCurVideoIndex = -1;
            // Candidates 100 days or more away from the timeline time are never picked.
            TimeSpan minTimeSpan = TimeSpan.FromDays(100);

            // This keeps the smallest value of timeline time minus start, and negative values
            // count, so it picks the latest start under 100 days before the timeline, even a
            // future one. Example: with a timeline at 10:00 and starts at 09:00 and 11:00, the
            // differences are 1 h and −1 h, and the 11:00 sequence wins.
            if (m_enumPlayMode == "Stop")
            {
                for (int j = 0; j < sequenceDatas.Count; ++j)
                {
                    TimeSpan startTimeSpan = serverTime - sequenceDatas[j].EventSequence.StartDateTime;
                    if (startTimeSpan < minTimeSpan)
                    {
                        minTimeSpan = startTimeSpan;
                        nCurVideoIndex = j;
                    }
                }
                if (nCurVideoIndex != -1)
                {
                    List<Item> cameras = MilestoneDataInteraction.GetInstance().GetCameras();
                    foreach (Item curItem in cameras)
                    {
                        if (curItem.Name.Equals(sequenceDatas[nCurVideoIndex].EventHeader.Name))
                        {
                            m_userSelectedNewlyChannel = curItem;
                            m_newVideoStartTime = sequenceDatas[nCurVideoIndex].EventSequence.StartDateTime;
                            m_newVideoEndTime = sequenceDatas[nCurVideoIndex].EventSequence.EndDateTime;
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (m_enumPlayMode == "Forward")
            {
                // The first loop takes the nearest sequence starting strictly after the timeline
                // time. The second loop overrides it with a sequence containing that time and
                // raises the in-video flag; with overlaps, the last one in the list wins. Example:
                // with the timeline at 10:02, sequences 10:10–10:15 and 10:00–10:05 end up
                // choosing 10:00–10:05.
                for (int j = 0; j < sequenceDatas.Count; ++j)
                {
                    DateTime startTime = sequenceDatas[j].EventSequence.StartDateTime;
                    if (startTime.Ticks > serverTime.Ticks)
                    {
                        TimeSpan startTimeSpan = sequenceDatas[j].EventSequence.StartDateTime - serverTime;
                        if (startTimeSpan < minTimeSpan)
                        {
                            minTimeSpan = startTimeSpan;
                            nCurVideoIndex = j;
                        }
                    }
                }
                for (int j = 0; j < sequenceDatas.Count; ++j)
                {
                    DateTime startTime = sequenceDatas[j].EventSequence.StartDateTime;
                    if (startTime.Ticks <= serverTime.Ticks)
                    {
                        DateTime endTime = sequenceDatas[j].EventSequence.EndDateTime;
                        if (endTime.Ticks >= serverTime.Ticks)
                        {

                            bool lockTaken = false;
                            object lockObject = null;
                            try
                            {
                                Monitor.Enter(lockObject = m_csObj, ref lockTaken);
                                m_bIsTimeLineInVideo = true;
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(lockObject);
                            }
                            nCurVideoIndex = j;
                        }
                    }
                }

                if (nCurVideoIndex != -1)
                {
                    List<Item> cameras = MilestoneDataInteraction.GetInstance().GetCameras();
                    foreach (Item curItem in cameras)
                    {
                        if (curItem.Name.Equals(sequenceDatas[nCurVideoIndex].EventHeader.Name))
                        {
                            
                            m_newVideoStartTime = sequenceDatas[nCurVideoIndex].EventSequence.StartDateTime;
                            m_newVideoEndTime = sequenceDatas[nCurVideoIndex].EventSequence.EndDateTime;
                            m_userSelectedNewlyChannel = curItem;
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (m_enumPlayMode == "Reverse")
            {
                // The first loop takes the nearest sequence ending strictly before the timeline
                // time, and a sequence containing that time then overrides it, as in Forward.
                for (int j = 0; j < sequenceDatas.Count; ++j)
                {
                    DateTime endTime = sequenceDatas[j].EventSequence.EndDateTime;
                    if (endTime.Ticks < serverTime.Ticks)
                    {
                        TimeSpan startTimeSpan = serverTime - sequenceDatas[j].EventSequence.EndDateTime;
                        if (startTimeSpan < minTimeSpan)
                        {
                            minTimeSpan = startTimeSpan;
                            nCurVideoIndex = j;
                        }
                    }
                }
                for (int j = 0; j < sequenceDatas.Count; ++j)
                {
                    DateTime startTime = sequenceDatas[j].EventSequence.StartDateTime;
                    if (startTime.Ticks <= serverTime.Ticks)
                    {
                        DateTime endTime = sequenceDatas[j].EventSequence.EndDateTime;
                        if (endTime.Ticks >= serverTime.Ticks)
                        {

                            bool lockTaken = false;
                            object lockObject = null;
                            try
                            {
                                Monitor.Enter(lockObject = m_csObj, ref lockTaken);
                                m_bIsTimeLineInVideo = true;
                            }
                            finally
                            {
                                if (lockTaken)
                                    Monitor.Exit(lockObject);
                            }
                            nCurVideoIndex = j;
                        }
                    }
                }

                if (nCurVideoIndex != -1)
                {
                    List<Item> cameras = MilestoneDataInteraction.GetInstance().GetCameras();
                    foreach (Item curItem in cameras)
                    {
                        if (curItem.Name.Equals(sequenceDatas[nCurVideoIndex].EventHeader.Name))
                        {
                            m_userSelectedNewlyChannel = curItem;
                            m_newVideoStartTime = sequenceDatas[nCurVideoIndex].EventSequence.StartDateTime;
                            m_newVideoEndTime = sequenceDatas[nCurVideoIndex].EventSequence.EndDateTime;

                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return false;
        }
        /// <summary>
        /// Only allowed while stopped. It closes the camera and reloads the timeline at the chosen
        /// date; during playback it shows a borderless modal message instead.
        /// </summary>
        public void dateTimePicker1_ValueChanged(DateTime dt)
        {
            if (m_enumPlayMode == "Stop")
            {
                if (isSelectedPolice() == false)
                {
                    return;
                }


                CloseCurPlayChannel();

                
                m_objTimeLineUserControl.ClearCacheRecordings();
                m_objTimeLineUserControl.SetListItem(MilestoneDataInteraction.GetInstance().GetCameras());
                m_objTimeLineUserControl.SetShowTime(dt);
            }
            else
            {
                MessageForm MF = new MessageForm("Stop playback first.");
                MF.FormBorderStyle = FormBorderStyle.None;
                MF.ShowDialog();
            }
        }
        public DateTime GetTimeLineTime()
        {
            return m_objTimeLineUserControl.GetTimeLineTime();
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the timeline already exists when
        /// the constructor sets it up.
        /// </summary>
        TimeLineUserControl m_objTimeLineUserControl = new TimeLineUserControl();

        /// <summary>
        /// The three playback buttons are highlighted while the mouse moves over them and return to
        /// the form's black background when it leaves.
        /// </summary>
        private void ForwardBtn_MouseLeave(object sender, EventArgs e)
        {
            this.ForwardBtn.BackColor = this.BackColor;
        }

        private void ForwardBtn_MouseMove(object sender, MouseEventArgs e)
        {
            this.ForwardBtn.BackColor = Color.FromArgb(126, 192, 250);
        }

        private void startAndStopBtn_MouseLeave(object sender, EventArgs e)
        {
            this.startAndStopBtn.BackColor = this.BackColor;
        }

        private void startAndStopBtn_MouseMove(object sender, MouseEventArgs e)
        {
            this.startAndStopBtn.BackColor = Color.FromArgb(126, 192, 250);
        }

        private void ReverseBtn_MouseLeave(object sender, EventArgs e)
        {
            this.ReverseBtn.BackColor = this.BackColor;
        }

        private void ReverseBtn_MouseMove(object sender, MouseEventArgs e)
        {
            this.ReverseBtn.BackColor = Color.FromArgb(126, 192, 250);
        }

        /// <summary>
        /// The "+" and "-" buttons only forward to the timeline's zoom methods.
        /// </summary>
        private void bigBtn_Click(object sender, EventArgs e)
        {
            m_objTimeLineUserControl.SetBigTimeSpan();
        }

        private void smallBtn_Click(object sender, EventArgs e)
        {
            m_objTimeLineUserControl.SetSmallTimeSpan();
        }

        private void splitContainer1_Panel1_SizeChanged(object sender, EventArgs e)
        {
            // On Mono a distance set while the split container is still laying out is undone, so
            // it is set once that layout is done.
            if (sender != null && IsHandleCreated)
            {
                BeginInvoke(new EventHandler(splitContainer1_Panel1_SizeChanged), null, e);
                return;
            }
            // Keeps the lower strip at 90 pixels; for example, a container height of 582 gives a
            // distance of 492.
            splitContainer1.SplitterDistance = splitContainer1.Height - 90;

            splitContainer3.SplitterDistance = 30;

            m_objTimeLineUserControl.Dock = System.Windows.Forms.DockStyle.Fill;

        }

        private void SpeedBtn_Click(object sender, EventArgs e)
        {
            // The speed menu opens where the mouse pointer is.
            this.SpeedContextMenuStrip.Show(System.Windows.Forms.Cursor.Position);
        }

        /// <summary>
        /// The menu items map, in order, to the speeds 0.25, 0.5, 1, 2, 4, 8 and 16.
        /// </summary>
        private void xToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeSpeed(0.25);
        }

        private void xToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ChangeSpeed(0.5);
        }
        private void xToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            ChangeSpeed(1);
        }

        private void xToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            ChangeSpeed(2);
        }

        private void xToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            ChangeSpeed(4);
        }

        private void xToolStripMenuItem5_Click(object sender, EventArgs e)
        {
            ChangeSpeed(8);
        }

        private void xToolStripMenuItem6_Click(object sender, EventArgs e)
        {
            ChangeSpeed(16);
        }

        private void SpeedBtn_MouseMove(object sender, MouseEventArgs e)
        {
            SpeedBtn.BackColor = Color.FromArgb(126, 192, 250);
        }

        /// <summary>
        /// Restores the designer's dark gray rather than the form's color, matching the initial
        /// look of SpeedBtn.
        /// </summary>
        private void SpeedBtn_MouseLeave(object sender, EventArgs e)
        {
            SpeedBtn.BackColor = Color.FromArgb(40, 40, 40);
        }
    }
}
