/*
 * Runs a worker thread in the Smart Client that sleeps in two-second steps until Close sets the
 * stop flag. Init resets the flag, then creates, names and starts the thread and keeps it in
 * _thread. Run logs on start and stop, and loops while the flag is clear and it is still the
 * stored thread. When it ends, it clears _thread only if that field still holds itself.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Background;

namespace ValdeNix.Background
{
    public class ValdeNixBackgroundPlugin : BackgroundPlugin
    {
        private bool _stop;
        private System.Threading.Thread _thread;
        public override Guid Id
        {
            get { return ValdeNixDefinition.ValdeNixBackgroundPlugin; }
        }
        public override String Name
        {
            get { return "ValdeNix BackgroundPlugin"; }
        }

        public override void Init()
        {
            // The flag is reset first, so a thread started after an earlier Close does not exit at
            // once.
            _stop = false;
            _thread = new System.Threading.Thread(Run);
            _thread.Name = "ValdeNix Background Thread";
            _thread.Start();
        }
        public override void Close()
        {
            // Close does not wait; the loop sees the flag only after its current Sleep, up to two
            // seconds later.
            _stop = true;
        }

        public override List<EnvironmentType> TargetEnvironments
        {
            get
            {
                List<EnvironmentType> result = new List<EnvironmentType>();
                result.Add(EnvironmentType.SmartClient);
                return result;
            }
        }

        private void Run()
        {
            EnvironmentManager.Instance.Log(false, "ValdeNix background thread", "Now starting...");
            // A thread that a later Init has replaced stops too.
            while (!_stop && _thread == System.Threading.Thread.CurrentThread)
            {
                System.Threading.Thread.Sleep(2000);
            }
            EnvironmentManager.Instance.Log(false, "ValdeNix background thread", "Now stopping...");
            // The check keeps a newer thread's reference from being wiped when an older thread
            // finishes.
            if (_thread == System.Threading.Thread.CurrentThread)
                _thread = null;
        }
    }
}
