using milestoneService.Module.Http;

namespace milestoneService.Device
{
    /// <summary>Reads a channel's metadata from the camera over ISAPI, for FenlaNixMipDriver.</summary>
    public class MetadataService
    {
        /// <summary>
        /// The channel's current metadata document: 0 with it in szMetadata, 1 when the camera refuses
        /// (its status reply in szMetadata), 2 when no answer came.
        /// </summary>
        public int fnGetMetadata(string szIP, int iPort, string szUserName, string szPWD, int iChannel, ref string szMetadata)
        {
            string reqURL = "http://" + szIP + ":" + iPort + "/ISAPI/Streaming/channels/" + iChannel + "/metadata";
            return new HttpClient().HttpRequest(szUserName, szPWD, reqURL, "GET", ref szMetadata);
        }
    }
}
