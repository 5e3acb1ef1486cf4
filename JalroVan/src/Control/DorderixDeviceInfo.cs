/*
 * Carries one device's IP address, port, login name, password, alarm arm state and channel list as
 * public fields. The constructor leaves strings empty rather than null and creates an empty
 * channel list, so callers can add channels straight away.
 */
using System.Collections.Generic;

namespace JalroVan.Control
{
    public class DorderixDeviceInfo
    {
        public string m_szIP;                                    //设备IP地址
        public int m_iPort;                                      //设备端口号
        public string m_szUserName;                              //设备登录用户名
        public string m_szPWD;                                   //设备登录密码
        public bool m_bAlarmStatus;                              //设备布撤防状态
        public List<DorderixChannel> m_lstChannels;

        public DorderixDeviceInfo()
        {
            m_szIP = "";
            // -1 lies outside the TCP port range of 0 to 65535.
            m_iPort = -1;
            m_szUserName = "";
            m_szPWD = "";
            m_lstChannels = new List<DorderixChannel>();
            m_bAlarmStatus = false;
        }
    }
}
