using System;
using System.ServiceProcess;
using System.Threading;

namespace milestoneService
{
    static class Program
    {
        /// <summary>
        /// Console mode when started by hand (from a desktop session, or with -console); otherwise the
        /// service control manager runs ServiceMain.
        /// </summary>
        static void Main(string[] args)
        {
            if (Environment.UserInteractive || Array.IndexOf(args, "-console") >= 0)
            {
                int iPort = ServiceMain.fnStart();
                Console.WriteLine("milestoneService runs on port " + iPort + ". Press Enter to stop.");
                // Without a console input it runs until the process is ended.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
                ServiceMain.fnStop();
            }
            else
            {
                ServiceBase.Run(new ServiceMain());
            }
        }
    }
}
