using System;
using System.IO;

namespace Lanrora.BaseClassLibrary.IO
{
    /// <summary>
    /// A simple stream reader which is a simple utility class that allows users to read a stream into 
    /// a byte array. It is similar to the TextReader in that it puts the stream behind an abstraction
    /// that is easy to consume but it is instead focused around binary streams.
    /// </summary>
    public class ByteStreamReader : IDisposable
    {
        private readonly Stream inputStream;

        public ByteStreamReader(Stream inputStream)
        {
            this.inputStream = inputStream;
        }

        public byte[] ReadToEnd()
        {
            byte[] result = new byte[0];
            if (inputStream != null)
            {
                MemoryStream mem = new MemoryStream();
                byte[] buffer = new byte[4096];
                while(true)
                {
                    // Read will return the number of bytes read. When we reach the end
                    // of the stream it will return 0 so we know when to stop reading
                    int read = inputStream.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                        break;
                    mem.Write(buffer, 0, read);
                }
                result = mem.ToArray();
            }

            return result;
        }

        public void Dispose()
        {
            inputStream?.Dispose();
        }
    }
}
