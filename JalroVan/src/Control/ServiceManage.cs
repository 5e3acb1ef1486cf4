/*
 * Starts, stops or queries one fixed Windows service through ServiceController. fnServiceManage
 * reports its outcome as a message string, and fnGetServiceStatus folds every failure into false,
 * so neither method throws to its caller.
 */
using System;
using System.ServiceProcess;

namespace JalroVan.Control
{
    public  class ServiceManage
    {
        static   string m_szServiceName = "milestoneService";
       /// <summary>
       /// Any exception, such as a missing service, access refusal or timeout, is returned as its
       /// message text, so callers can tell success from failure only by the returned string.
       /// </summary>
       public  static string fnServiceManage(bool bServiceFlag)
        {
            try
            {
                using (ServiceController serviceController = new ServiceController(m_szServiceName))
                {
                    // WaitForStatus throws System.ServiceProcess.TimeoutException if the state is
                    // not reached within 15 seconds; the catch below turns that into the returned
                    // message.
                    TimeSpan timeout = new TimeSpan(0, 0, 15);
                    if (bServiceFlag)//启动服务
                    {
                        // Start is called only when the service is not already running, because
                        // starting a running service throws InvalidOperationException.
                        if (ServiceControllerStatus.Running != serviceController.Status)
                        {

                            serviceController.Start();
                            serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
                        }
                    }
                    else//停止服务
                    {
                        if (ServiceControllerStatus.Stopped != serviceController.Status)
                        {
                            serviceController.Stop();
                            serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            string szRes = "";
            if (bServiceFlag)
            {
                szRes = "开启 " + m_szServiceName + "  服务成功";
            }
            else
            {
                szRes = "关闭 " + m_szServiceName + " 服务成功";
            }

            return szRes;

        }
       /// <summary>
       /// Returns true only when the service is in the Running state; pending or paused states give
       /// false, and so does a service that does not exist, because reading Status then throws.
       /// </summary>
       public static bool fnGetServiceStatus()
        {
            //实例化控制服务的类
            bool bRes = false;
            try
            {
                using (ServiceController serviceController = new ServiceController(m_szServiceName))
                {
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        bRes = true;
                    }
                    else
                    {
                        bRes = false;
                    }
                }
            }
            catch (Exception)
            {
                bRes = false;
            }

            return bRes;
        }
    }
}
