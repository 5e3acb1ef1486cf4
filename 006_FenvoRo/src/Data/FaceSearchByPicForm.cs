using Chat;
using Chat.Client;
using System.Xml.Serialization;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
namespace FenvoRo.Data
{
    /// <summary>
    /// Body of the FaceCaptureSearchByPic_Request, posted by the service to the face server as it
    /// is: the face model of the picture, the lowest similarity in percent and the time range (UTC).
    /// </summary>
    public class FaceSearchByPicForm
    {
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string similarity { get; set; }
        public string targetModelData { get; set; }

        /// <summary>
        /// Empty nested type; it carries no members or behaviour here.
        /// </summary>
        public class FaceSearchByPicCaps
        {
        }
    }
}
