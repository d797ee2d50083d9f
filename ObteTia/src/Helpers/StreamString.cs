using System;
using System.IO;
using System.Text;

namespace ObteTia.Helpers
{
    /// <summary>
    /// Reads and writes strings on the pipe: each one a two-byte length, high byte first, then its UTF-16 bytes
    /// </summary>
    public class StreamString
    {
        private readonly Stream ioStream;
        private readonly UnicodeEncoding streamEncoding = new UnicodeEncoding();

        /// <summary>
        /// Wraps the given stream
        /// </summary>
        public StreamString(Stream ioStream)
        {
            this.ioStream = ioStream;
        }

        /// <summary>
        /// Reads one framed string
        /// </summary>
        public string ReadString()
        {
            int high = ioStream.ReadByte();
            int low = ioStream.ReadByte();
            if (high < 0 || low < 0)
            {
                throw new EndOfStreamException();
            }
            var inBuffer = new byte[high * 256 + low];
            // A pipe may hand the bytes over in several reads.
            for (int read = 0, n; read < inBuffer.Length; read += n)
            {
                n = ioStream.Read(inBuffer, read, inBuffer.Length - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return streamEncoding.GetString(inBuffer);
        }

        /// <summary>
        /// Writes one framed string and returns the number of bytes written
        /// </summary>
        public int WriteString(string outString)
        {
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            if (outBuffer.Length > ushort.MaxValue)
            {
                throw new ArgumentException("The string is longer than a two-byte length can frame.", nameof(outString));
            }
            ioStream.WriteByte((byte)(outBuffer.Length / 256));
            ioStream.WriteByte((byte)(outBuffer.Length & 255));
            ioStream.Write(outBuffer, 0, outBuffer.Length);
            ioStream.Flush();
            return outBuffer.Length + 2;
        }
    }
}
