/*
 * Reads manifest resources of this assembly by their full name into byte arrays. Each property
 * read opens the stream again and returns a new array.
 */
using System.IO;

namespace Telerik.WinControls.Docking
{
    /// <summary>
    /// The docking library's embedded binary resources: the cursors shown while a document is dragged.
    /// </summary>
    internal class Resource
    {
        internal static byte[] DocumentValid
        {
            get { return GetBytes("Telerik.WinControls.Docking.Resources.DocumentValid.cur"); }
        }

        internal static byte[] DocumentInvalid
        {
            get { return GetBytes("Telerik.WinControls.Docking.Resources.DocumentInvalid.cur"); }
        }

        private static byte[] GetBytes(string name)
        {
            using (Stream stream = typeof(Resource).Assembly.GetManifestResourceStream(name))
            {
                // The array is sized from the stream's Length and filled by a single Read call.
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
        }
    }
}
