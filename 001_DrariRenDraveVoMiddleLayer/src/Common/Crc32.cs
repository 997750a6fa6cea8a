using System.IO;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public static class Crc32
    {
        /// <summary>
        /// The CRC-32 of a file's contents.
        /// </summary>
        public static long GetCrc(string fileName)
        {
            ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            byte[] buffer = new byte[65536];
            using (FileStream stream = File.OpenRead(fileName))
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    crc.Update(new System.ArraySegment<byte>(buffer, 0, read));
                }
            }
            return crc.Value;
        }
    }
}
