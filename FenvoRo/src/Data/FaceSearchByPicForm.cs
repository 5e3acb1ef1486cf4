using Chat;
using Chat.Client;
using System.Collections.Generic;
using System.Xml.Serialization;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
namespace FenvoRo.Data
{
    /// <summary>
    /// Body of the FaceCaptureSearchByPic_Request, posted by the service to the face server as it
    /// is: the face model of the picture, the lowest similarity in percent, the time range (UTC)
    /// and the names of the chosen cameras (none: all cameras).
    /// </summary>
    public class FaceSearchByPicForm
    {
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string similarity { get; set; }
        public string targetModelData { get; set; }
        public List<string> cameras { get; set; }

        /// <summary>
        /// Empty nested type; it carries no members or behaviour here.
        /// </summary>
        public class FaceSearchByPicCaps
        {
        }
    }
}
