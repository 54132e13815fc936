using System.IO;

namespace RaldeZo
{
    public static class IOHelper
    {
        /// <summary>
        /// Reads the stream from where it stands to its end.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
