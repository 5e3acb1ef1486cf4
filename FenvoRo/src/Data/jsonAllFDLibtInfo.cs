/*
 * Plain record of an errorCode, errorMsg and a list of jsonFDLib entries.
 */
using System.Collections.Generic;

namespace FenvoRo.Data
{
    public class jsonAllFDLibtInfo
    {
        public int errorCode { get; set; }
        public string errorMsg { get; set; }
        public List<jsonFDLib> FDLib { get; set; }
    }
}
