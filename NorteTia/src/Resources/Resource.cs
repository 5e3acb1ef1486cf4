using System.Drawing;

namespace NorteTia.Resources
{
    /// <summary>
    /// Images of the plug-in, embedded under NorteTia.Resources.
    /// </summary>
    internal class Resource
    {
        /// <summary>
        /// Camera icon of the selected-camera and area trees (20×20).
        /// </summary>
        internal static Bitmap icontree_camera
        {
            get { return new Bitmap(typeof(Resource).Assembly.GetManifestResourceStream("NorteTia.Resources.icontree_camera.png")); }
        }
    }
}
