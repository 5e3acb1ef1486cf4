using System;
using log4net;

namespace Common
{
    /// <summary>Writes the service's log through log4net (configured from the program's .config file).</summary>
    public static class LogHelper
    {
        public static void WriteLog(Type type, string szMessage)
        {
            LogManager.GetLogger(type).Info(szMessage);
        }

        public static void WriteLog(Type type, Exception ex)
        {
            LogManager.GetLogger(type).Error(ex.Message, ex);
        }
    }
}

namespace milestoneService.Common
{
    /// <summary>The same log under the namespace the Model and Module files use.</summary>
    public static class LogHelper
    {
        public static void WriteLog(Type type, string szMessage) { global::Common.LogHelper.WriteLog(type, szMessage); }

        public static void WriteLog(Type type, Exception ex) { global::Common.LogHelper.WriteLog(type, ex); }
    }
}
