// Example of the client library JalroVan: lists the service's channels and devices, and keeps a
// police group with one officer. Usage: JalroVanExample.exe [service host] [port]
using System;
using System.Data;
using System.Text;
using JalroVan.Control;
using JalroVan.TransBase;
using milestoneService.TransBase;

class Program
{
    /// <summary>
    /// Encodes UTF-8 text as Base64; group and officer names are sent this way, and the officer
    /// names read back are decoded the same way.
    /// </summary>
    static string B64(string szText) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(szText)); }

    static int Main(string[] args)
    {
        // A host alone keeps port 45612; a second argument that is not a number makes int.Parse
        // throw.
        if (args.Length > 0)
            DorderixTcpClient.fnSetServiceIP(args[0], args.Length > 1 ? int.Parse(args[1]) : 45612);
        ConvertPackage service = new ConvertPackage();
        // Exit code 1 when the service does not answer.
        if (!service.TryConnect())
        {
            Console.WriteLine("No service at " + DorderixTcpClient.m_szIP + ":" + DorderixTcpClient.m_iPort);
            return 1;
        }
        // Asks for the count first, then for that many channels from index 0; the devices below
        // follow the same two steps.
        int iChannels = service.fnGetListCount(FunctionType.GetMetaDataDevNum);
        Console.WriteLine(iChannels + " channels:");
        foreach (MetadataInfo channel in service.fnGetMetadataList(new ListCondition { m_iIndex = 0, m_iNum = iChannels }))
            Console.WriteLine("  " + channel.m_szName + " (" + channel.m_szIP + ", channel " + channel.m_iChannelNum + ") metadata " + channel.m_emRunStatus);
        int iDevices = service.fnGetListCount(FunctionType.GetAlarmDevNum);
        Console.WriteLine(iDevices + " devices:");
        foreach (AlarmInfo device in service.fnGetAlarmInfo(new ListCondition { m_iIndex = 0, m_iNum = iDevices }))
            Console.WriteLine("  " + device.m_szIP + ":" + device.m_szPort + " alarm " + (device.m_bAlarmStatus ? "on" : "off"));

        // Only the group's old name is set; the new name is left null.
        service.fnAddPoliceGroup(new PoliceGroup { m_szOldName = B64("Patrol") });
        service.fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "1001", m_szPoliceName = B64("Officer 1001"), m_szPoliceGroup = B64("Patrol") });
        // Group names are printed as the service returns them, without Base64 decoding.
        foreach (DataRow group in service.fnSearchPoliceGroup().Rows)
            Console.WriteLine("Group " + group["GroupName"]);
        foreach (DataRow officer in service.fnSearchPoliceInfo().Rows)
            Console.WriteLine("Officer " + officer["PoliceID"] + ": " + Encoding.UTF8.GetString(Convert.FromBase64String(officer["PoliceName"].ToString())));
        return 0;
    }
}
