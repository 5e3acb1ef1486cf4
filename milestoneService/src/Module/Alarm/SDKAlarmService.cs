/*
 * Arms a device for alarm upload through CHCNetSDK and hands incoming alarm messages to an
 * SDKAlarmProcess according to their type. Callers switch single alarm types on and off with
 * StartAlarmService and StopAlarmService. The first start logs in through GetUserID, which also
 * builds the processor, and arms one alarm channel that all types share. A counter tracks how many
 * types use that channel, and StopAlarmService closes it once the counter reaches zero.
 * MsgCallback is attached to ServiceMain.m_falarmData and passes on only the commands listed in
 * m_lstCommand, while a per-type dictionary reports each type's run status to callers.
 */
using milestoneService;
using milestoneService.Include;
using milestoneService.Manage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace milestoneService.Module.Alarm
{
    /// 实现报警模块相关处理的类
    public class SDKAlarmService : IDisposable
    {
        // 构造函数
        public SDKAlarmService(AlarmDeviceParam deviceParam)
        {
            // Only the parameters are stored here; no login happens until the first
            // StartAlarmService call.
            m_struDevInfo = deviceParam;
        }
        /// <summary>
        /// -1 means not logged in; GetUserID sets it and Dispose resets it.
        /// </summary>
        private int m_iUserID = -1;
        /// <summary>
        /// -1 means not armed; a single handle from StartAlarm serves every enabled alarm type.
        /// </summary>
        private int m_iAlarmHandle = -1;
        /// <summary>
        /// Duplicates are possible, since SetAlarmType adds without checking and deleteAlarmType
        /// removes one occurrence per call.
        /// </summary>
        private List<int> m_lstCommand = new List<int>();//报警类型

        private bool disposed = false;
        // Read by the request handlers while the start and stop threads write it.
        private ConcurrentDictionary<int, RunStatus> m_dicAlarmTypeStatus = new ConcurrentDictionary<int, RunStatus>();//报警类型运行状态
        /// <summary>
        /// Built by GetUserID after a successful login; MsgCallback forwards messages to it.
        /// </summary>
        private SDKAlarmProcess m_SDKAlarmProcess;
        private AlarmDeviceParam m_struDevInfo = new AlarmDeviceParam();
        /// <summary>
        /// Counts successful StartAlarmService calls not yet matched by a StopAlarmService that
        /// removed a type.
        /// </summary>
        private CounterLock m_iCountAlarm = new CounterLock();
        private CHCNetSDK.MSGCallBack m_fnMsgCB;

        /// <summary>
        /// Dispose(bool) does not look at its flag, so finalization also closes the channel and
        /// logs out.
        /// </summary>
        ~SDKAlarmService()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// 报警布防
        /// </summary>
        /// <returns></returns>
        public int StartAlarm()
        {
            CHCNetSDK.NET_DVR_SETUPALARM_PARAM struAlarmParam = new CHCNetSDK.NET_DVR_SETUPALARM_PARAM();
            // dwSize is filled with the marshalled size of the structure before the call.
            struAlarmParam.dwSize = (uint)Marshal.SizeOf(struAlarmParam);
            struAlarmParam.byLevel = 1; //0- 一级布防,1- 二级布防
            struAlarmParam.byAlarmInfoType = 1;//智能交通设备有效，新报警信息类型

            // The delegate is kept in a field so StopAlarm can remove the same instance from
            // ServiceMain.m_falarmData; a fresh delegate would not match and would stay
            // subscribed. One left by an arming that failed is removed first.
            ServiceMain.m_falarmData -= m_fnMsgCB;
            m_fnMsgCB = new CHCNetSDK.MSGCallBack(MsgCallback);

            ServiceMain.m_falarmData += m_fnMsgCB;
            // StartAlarmService stores this result and treats -1 as a failed arming.
            return CHCNetSDK.NET_DVR_SetupAlarmChan_V41(m_iUserID, ref struAlarmParam);
        }

        /// <summary>
        /// 报警撤防
        /// </summary>
        /// <returns></returns>
        public bool StopAlarm(int iAlarmHandle)
        {
            // The callback is detached before the channel is closed, so this object handles no
            // further messages.
            ServiceMain.m_falarmData -= m_fnMsgCB;
            return CHCNetSDK.NET_DVR_CloseAlarmChan_V30(iAlarmHandle);
        }


        /// <summary>
        /// 更新黑白名单记录
        /// </summary>
        /// <param name="dtBlackList"></param>
        /// <param name="iIndex"></param>
        public void fnUpdateBlackList(int iIndex, DataTable dtBlackList, string szName, bool bBlackList)
        {
            // Without a login there is no processor yet; it reads the stored lists when it is made.
            if (m_SDKAlarmProcess != null)
                m_SDKAlarmProcess.fnUpdateBlackList(iIndex, dtBlackList, szName, bBlackList);
        }

        /// <summary>
        /// 设置报警类型
        /// </summary>
        /// <param name="iCommand"></param>
        public void SetAlarmType(int iCommand)
        {
            // Locked because MsgCallback walks the same list under this lock.
            lock (m_lstCommand) m_lstCommand.Add(iCommand);
        }

        public bool deleteAlarmType(int iCommand)
        {
            lock (m_lstCommand) return m_lstCommand.Remove(iCommand);
        }

        /// <summary>
        /// 1.设置报警状态
        /// 2.判断设备是否登录
        /// 3.判断是否布防
        /// 4.报警类型引用计数原子加
        /// </summary>
        /// <param name="iCommand"></param>
        /// <returns></returns>
        public bool StartAlarmService(int iCommand)
        {
            // Enabling is set first, so status queries made during login or arming already see it.
            fnSetEnablingStatus(iCommand);
            if (GetUserID() != -1)
            {
                // Only the first type arms the channel; later types reuse the existing handle.
                if (m_iAlarmHandle == -1)
                {
                    m_iAlarmHandle = StartAlarm();
                }

                if (m_iAlarmHandle != -1)
                {
                    // Example: enabling types A and B brings the count to 2; stopping A lowers it
                    // to 1 and the channel stays open; stopping B lowers it to 0 and the channel
                    // closes.
                    m_iCountAlarm.Increment();
                    SetAlarmType(iCommand);
                    m_dicAlarmTypeStatus[iCommand] = RunStatus.Enabled;
                    return true;
                }
                else
                {
                    // A failed arming leaves m_iAlarmHandle at -1, so the next call tries again.
                    m_dicAlarmTypeStatus[iCommand] = RunStatus.Disabled;
                    return false;
                }
            }
            else
            {
                m_dicAlarmTypeStatus[iCommand] = RunStatus.Disabled;
                return false;
            }
        }
        public void StopAlarmService(int iCommand)
        {
            fnSetDisablingStatus(iCommand);
            if (m_iCountAlarm.Count >= 0)
            {
                // The count is lowered only when the type was in the list, so stopping a type that
                // was never started leaves it unchanged.
                if (deleteAlarmType(iCommand))
                {
                    m_iCountAlarm.Decrement();
                }
            }
            if (m_iCountAlarm.Count == 0)
            {
                // The handle is reset so the next StartAlarmService arms a new channel.
                StopAlarm(m_iAlarmHandle);
                m_iAlarmHandle = -1;
            }
            m_dicAlarmTypeStatus[iCommand] = RunStatus.Disabled;
        }
        //报警信息回调
        public void MsgCallback(int lCommand, ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            // Messages whose command is not in the enabled list are dropped here.
            bool bExist = false;
            lock (m_lstCommand)
            foreach (int c in m_lstCommand)
            {
                if (lCommand == c)
                {
                    bExist = true;
                    break;
                }
            }

            if (bExist == false)
            {
                return;
            }

            // Only these three command codes are processed; any other code that passed the list
            // check is ignored.
            switch (lCommand)
            {
                case CHCNetSDK.COMM_ITS_PLATE_RESULT:
                    m_SDKAlarmProcess.ProcessCommAlarm_ITSPlate(ref pAlarmer, pAlarmInfo, dwBufLen, pUser);
                    break;
                case CHCNetSDK.COMM_UPLOAD_FACESNAP_RESULT:
                    m_SDKAlarmProcess.ProcessCommAlarm_FaceSnap(ref pAlarmer, pAlarmInfo, dwBufLen, pUser);
                    break;
                case CHCNetSDK.COMM_SNAP_MATCH_ALARM:
                    // Only snap-match processing is wrapped, and its exceptions are logged.
                    try
                    {
                        m_SDKAlarmProcess.ProcessCommAlarm_SnapMatch(ref pAlarmer, pAlarmInfo, dwBufLen, pUser);
                    }
                    catch(Exception ex)
                    {
                        Common.LogHelper.WriteLog(typeof(SDKAlarmService), ex);
                    }
                    
                    break;
            }
        }

        //获得登录id
        private int GetUserID()
        {
            // A failed login leaves -1, so each later call attempts the login again.
            if (m_iUserID == -1)
            {
                CHCNetSDK.NET_DVR_DEVICEINFO_V30 DeviceInfoTmp = new CHCNetSDK.NET_DVR_DEVICEINFO_V30();

                m_iUserID = CHCNetSDK.NET_DVR_Login_V30(m_struDevInfo.m_szIP, m_struDevInfo.m_iPort, m_struDevInfo.m_szUserName, m_struDevInfo.m_szPWD, ref DeviceInfoTmp);
                if (m_iUserID == -1)
                {


                    Common.LogHelper.WriteLog(typeof(DorderixDeviceSDKInfo), "device ip:" + m_struDevInfo.m_szIP + ",login fail,error code = "
                             + CHCNetSDK.NET_DVR_GetLastError());

                }
                else
                {
                    // A new processor is made for each successful login and given this device's
                    // channel list.
                    m_SDKAlarmProcess = new SDKAlarmProcess(m_iUserID, m_struDevInfo.m_lstChannel);

                }
            }
            return m_iUserID;
        }
        /// <summary>
        /// 获取报警类型运行状态
        /// </summary>
        /// <param name="iCommand"></param>
        /// <returns></returns>
        public RunStatus fnGetRunStatus(int iCommand)
        {
            // A type that was never started reports Disabled.
            if (m_dicAlarmTypeStatus.ContainsKey(iCommand))
            {
                return m_dicAlarmTypeStatus[iCommand];
            }
            else
            {
                return RunStatus.Disabled;
            }
        }
        /// <summary>
        /// 设置报警类型运行状态为Enabling
        /// </summary>
        /// <param name="iCommand"></param>
        public void fnSetEnablingStatus(int iCommand)
        {
            // The first enabling of a type creates its entry; later enablings overwrite the
            // existing one.
            if (!m_dicAlarmTypeStatus.ContainsKey(iCommand))
            {
                m_dicAlarmTypeStatus.TryAdd(iCommand, RunStatus.Enabling);
            }
            else
            {
                m_dicAlarmTypeStatus[iCommand] = RunStatus.Enabling;
            }
        }
        /// <summary>
        /// 设置报警类型运行状态为Disabling <br/>
        /// 注意:设置过程会判断Key是否存在
        /// </summary>
        /// <param name="iCommand"></param>
        public bool fnSetDisablingStatus(int iCommand)
        {
            // Returns false for a type with no entry; StopAlarmService ignores this result.
            if (!m_dicAlarmTypeStatus.ContainsKey(iCommand))
            {
                return false;
            }
            else
            {
                m_dicAlarmTypeStatus[iCommand] = RunStatus.Disabling;
                return true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
            // The disposed flag turns repeated Dispose calls into no-ops.
            if (!this.disposed)
            {
                if (m_iAlarmHandle != -1)
                {
                    StopAlarm(m_iAlarmHandle);
                    m_iAlarmHandle = -1;
                }
                // Logout comes after the channel is closed, because closing uses the login
                // session's alarm handle.
                CHCNetSDK.NET_DVR_Logout(m_iUserID);
                m_iUserID = -1;

                disposed = true;
            }
        }
    }

}
