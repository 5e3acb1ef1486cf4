/*
 * Plain settable record pairing an ip string and libName with a bFilter flag.
 */
using VideoOS.Platform.Client;

namespace FenvoRo.Data
{
    public class FaceLibNameStatus
    {
        public string ip { get; set; }
        public string libName { get; set; }
        public bool bFilter { get; set; }
    }
}
