/*
 * Frames packets over one socket. SendPacket only queues a framed packet, and FlushOutPackets
 * writes the whole queue. ReadAndExecute moves whatever the socket holds into an input buffer and
 * runs every complete packet through the executor. Partial packets stay buffered between calls, so
 * callers poll ReadAndExecute again and again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace LLNS
{
    // packets travel as opcode (1 byte), body length (2 bytes) and body
    public class ConnectionHandler
    {
        private readonly Socket _socket;
        private readonly PacketExecutor _executor;
        private readonly List<byte> _out = new List<byte>();
        private readonly List<byte> _in = new List<byte>();
        /// <summary>
        /// A scratch buffer for Receive; its bytes are copied into _in, so it is reused on every
        /// call.
        /// </summary>
        private readonly byte[] _buffer = new byte[8192];

        public long BytesRecieved { get; set; }

        public ConnectionHandler(Socket socket, PacketExecutor executor)
        {
            _socket = socket;
            _executor = executor;
        }

        public void SendPacket(BasePacket packet)
        {
            var body = packet.Serialize();
            // Only the low byte of the opcode is sent. Opcodes must therefore lie in 0 to 255 to
            // be found again on the receiving side.
            _out.Add((byte)packet.OpCode);
            // The body length is an unsigned 16-bit value in machine byte order, matching what
            // Execute reads.
            _out.AddRange(BitConverter.GetBytes((ushort)body.Length));
            _out.AddRange(body);
        }

        public void FlushOutPackets()
        {
            if (_out.Count == 0)
                return;
            var bytes = _out.ToArray();
            _out.Clear();
            for (int sent = 0; sent < bytes.Length;)
            {
                // Send may write fewer bytes than asked, so the loop resends from the new offset
                // until all bytes are out.
                sent += _socket.Send(bytes, sent, bytes.Length - sent, SocketFlags.None);
            }
        }

        public void ReadAndExecute()
        {
            // A socket that is readable with nothing available means the peer has closed, and this
            // is reported as an IOException.
            if (_socket.Poll(0, SelectMode.SelectRead) && _socket.Available == 0)
                throw new IOException("connection closed");
            while (_socket.Available > 0)
            {
                // Asking for no more than is available and fits 8192 bytes keeps Receive from
                // waiting for more data.
                int n = _socket.Receive(_buffer, Math.Min(_buffer.Length, _socket.Available), SocketFlags.None);
                BytesRecieved += n;
                for (int i = 0; i < n; i++)
                    _in.Add(_buffer[i]);
            }
            Execute(_in, _executor);
        }

        // executes every whole packet of the buffer and keeps the rest
        public static void Execute(List<byte> buffer, PacketExecutor executor)
        {
            while (buffer.Count >= 3)
            {
                // Example: header bytes 01 05 00 give length 5 on a little-endian machine, so that
                // packet is complete once 8 bytes are buffered.
                int length = BitConverter.ToUInt16(new[] { buffer[1], buffer[2] }, 0);
                if (buffer.Count < 3 + length)
                    return;
                // The lookup happens before anything is removed, so an unknown opcode throws and
                // its frame stays at the front of the buffer.
                var packet = PacketManager.PacketForOpcode(buffer[0]);
                var body = buffer.GetRange(3, length).ToArray();
                // The packet leaves the buffer before it is deserialized and executed, so if
                // either step throws, the next call does not run it again.
                buffer.RemoveRange(0, 3 + length);
                packet.Deserialize(new ByteStream(body));
                executor.ExecutePacket(packet);
            }
        }
    }
}
