// Stand-in for the TFTP client of nsoftware.IPWorks, a commercial library that no package
// registry here serves. It is a small TFTP client written from what MainForm.cs calls, and
// holds only those members. PutFile is a real TFTP write (RFC 1350, octet mode, 512-byte
// blocks) to UDP port 69 of TFTPServer.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace nsoftware.IPWorks
{
    /// <summary>
    /// TFTP client that uploads LocalFile to TFTPServer.
    /// </summary>
    public class Tftp : Component
    {
        public delegate void OnStartTransferHandler(object sender, TftpStartTransferEventArgs e);
        public delegate void OnTransferHandler(object sender, TftpTransferEventArgs e);
        public delegate void OnEndTransferHandler(object sender, TftpEndTransferEventArgs e);

        /// <summary>Raised once the server accepts the write request.</summary>
        public event OnStartTransferHandler OnStartTransfer;
        /// <summary>Raised after each block the server acknowledges.</summary>
        public event OnTransferHandler OnTransfer;
        /// <summary>Raised when the last block is acknowledged.</summary>
        public event OnEndTransferHandler OnEndTransfer;

        private const int ServerPort = 69;
        private const int BlockSize = 512;
        private const short OpWrq = 2, OpData = 3, OpAck = 4, OpError = 5;

        private volatile Socket socket;         // set while PutFile runs
        private volatile bool interrupted;

        public Tftp()
        {
            Timeout = 60;
            RetransmitTimeout = 5;
        }

        public Tftp(IContainer container)
            : this()
        {
            container.Add(this);
        }

        public string About { get; set; }

        /// <summary>False while a transfer runs.</summary>
        public bool Idle
        {
            get { return socket == null; }
        }

        /// <summary>Seconds without an answer before the transfer fails.</summary>
        public int Timeout { get; set; }

        /// <summary>Seconds without an answer before the last packet is sent again.</summary>
        public int RetransmitTimeout { get; set; }

        public string TFTPServer { get; set; }

        public string LocalFile { get; set; }

        /// <summary>Ends a running transfer; does nothing when idle.</summary>
        public void Interrupt()
        {
            Socket s = socket;
            if (s != null)
            {
                interrupted = true;
                s.Close();
            }
        }

        /// <summary>
        /// Uploads LocalFile to TFTPServer under its file name, and returns when the transfer ends.
        /// </summary>
        public void PutFile()
        {
            byte[] data;
            try
            {
                data = File.ReadAllBytes(LocalFile);
            }
            catch (Exception e)
            {
                throw new IPWorksTftpException(127, "Can't open local file: " + e.Message);
            }

            interrupted = false;
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                IPAddress address = Dns.GetHostAddresses(TFTPServer).First(a => a.AddressFamily == AddressFamily.InterNetwork);
                EndPoint server = new IPEndPoint(address, ServerPort);
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                socket.ReceiveTimeout = RetransmitTimeout * 1000;

                byte[] name = Encoding.ASCII.GetBytes(Path.GetFileName(LocalFile) + "\0octet\0");
                byte[] packet = new byte[2 + name.Length];
                WriteShort(packet, 0, OpWrq);
                Buffer.BlockCopy(name, 0, packet, 2, name.Length);

                // Block 0 is the server's answer to the request; its source port is the transfer's.
                server = Exchange(packet, 0, address, server);
                if (OnStartTransfer != null)
                {
                    OnStartTransfer(this, new TftpStartTransferEventArgs());
                }

                // A file that fills its last block whole is ended by an empty block.
                int blocks = data.Length / BlockSize + 1;
                for (int block = 1; block <= blocks; block++)
                {
                    int offset = (block - 1) * BlockSize;
                    int count = Math.Min(BlockSize, data.Length - offset);
                    packet = new byte[4 + count];
                    WriteShort(packet, 0, OpData);
                    WriteShort(packet, 2, (short)block);
                    Buffer.BlockCopy(data, offset, packet, 4, count);
                    Exchange(packet, (ushort)block, address, server);

                    long sent = offset + count;
                    if (OnTransfer != null)
                    {
                        int percent = data.Length == 0 ? 100 : (int)(sent * 100 / data.Length);
                        OnTransfer(this, new TftpTransferEventArgs(sent, percent));
                    }
                }
                if (OnEndTransfer != null)
                {
                    OnEndTransfer(this, new TftpEndTransferEventArgs());
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // Interrupt closes the socket, which ends the transfer quietly.
                if (!interrupted)
                {
                    throw new IPWorksTftpException(302, "Network error: " + e.Message);
                }
            }
            finally
            {
                socket.Close();
                socket = null;
            }
        }

        /// <summary>
        /// Sends the packet until the server acknowledges the block, resending it after
        /// RetransmitTimeout and failing after Timeout. Returns where the acknowledgement came from.
        /// </summary>
        private EndPoint Exchange(byte[] packet, ushort block, IPAddress address, EndPoint server)
        {
            byte[] answer = new byte[BlockSize + 4];
            DateTime giveUp = DateTime.Now.AddSeconds(Timeout);
            socket.SendTo(packet, server);
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(answer, ref from);
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode != SocketError.TimedOut && e.SocketErrorCode != SocketError.WouldBlock)
                    {
                        throw;
                    }
                    if (DateTime.Now >= giveUp)
                    {
                        throw new IPWorksTftpException(301, "Timeout: no answer from " + TFTPServer);
                    }
                    socket.SendTo(packet, server);
                    continue;
                }

                // Packets from other hosts, or from another port once the transfer has one, are not ours.
                IPEndPoint source = (IPEndPoint)from;
                if (length < 4 || !source.Address.Equals(address) || (block > 0 && !source.Equals(server)))
                {
                    continue;
                }
                short opcode = ReadShort(answer, 0);
                if (opcode == OpError)
                {
                    string message = Encoding.ASCII.GetString(answer, 4, length - 4).TrimEnd('\0');
                    throw new IPWorksTftpException(124, "Server error " + ReadShort(answer, 2) + ": " + message);
                }
                if (opcode == OpAck && (ushort)ReadShort(answer, 2) == block)
                {
                    return source;
                }
            }
        }

        private static void WriteShort(byte[] buffer, int offset, short value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }

        private static short ReadShort(byte[] buffer, int offset)
        {
            return (short)((buffer[offset] << 8) | buffer[offset + 1]);
        }
    }

    public class TftpStartTransferEventArgs : EventArgs
    {
    }

    public class TftpTransferEventArgs : EventArgs
    {
        public TftpTransferEventArgs(long bytesTransferred, int percentDone)
        {
            BytesTransferred = bytesTransferred;
            PercentDone = percentDone;
        }

        /// <summary>Bytes of the file acknowledged so far.</summary>
        public long BytesTransferred { get; private set; }

        /// <summary>Percent of the file acknowledged so far.</summary>
        public int PercentDone { get; private set; }
    }

    public class TftpEndTransferEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A failed transfer: 124 the server sent an error, 127 the local file can't be opened,
    /// 301 no answer within Timeout, 302 another network error.
    /// </summary>
    public class IPWorksTftpException : Exception
    {
        public IPWorksTftpException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }
}
