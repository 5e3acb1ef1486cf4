using Chat;
using Chat.Client;
using System.Xml.Serialization;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
namespace FenvoRo.Data
{
    public class FaceSearchByPicForm
    {
        /// <summary>
        /// Empty nested type; it carries no members or behaviour here.
        /// </summary>
        public class FaceSearchByPicCaps
        {
        }
    }
}
