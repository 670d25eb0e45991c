using System.IO;
using System.Net.Sockets;
using System.Text;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A TCP connection to the flight server: a command goes out as one line and its answer comes
    /// back (README, "Flight server protocol").
    /// </summary>
    public class ServerConnection : System.IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;

        public ServerConnection(string address, int port)
        {
            client = new TcpClient(address, port);
            stream = client.GetStream();
        }

        /// <summary>
        /// Sends the command and returns the first line of the answer.
        /// </summary>
        public string Request(string command)
        {
            byte[] line = Encoding.UTF8.GetBytes(command + "\n");
            stream.Write(line, 0, line.Length);
            return ReadLine();
        }

        public string ReadLine()
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    throw new IOException("The flight server closed the connection.");
                }
                line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        public byte[] ReadBytes(int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("The flight server closed the connection.");
                }
                read += n;
            }
            return data;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
