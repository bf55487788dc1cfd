using System;
using System.Net.Sockets;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Libaries.LLNSUnity.Net;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net
{
    /// <summary>
    /// Server-side connection of one remote player; the packets it receives run against this
    /// client.
    /// </summary>
    public class Client : aClient
    {
        public string PlayerName;
        public LivingEntity Fish;
        public bool HasLoadedMap;
        public aServer Server;

        private ConnectionHandler _connection;

        public void Initialize(Socket socket)
        {
            _connection = new ConnectionHandler(socket, new ClientPacketExecutor(this));
        }

        public void AddPacket(PacketForPlayer packet)
        {
            _connection.SendPacket(packet);
        }

        /// <summary>
        /// A failure while flushing or reading drops the client instead of propagating, so one
        /// broken socket does not stop the server loop.
        /// </summary>
        public void Send()
        {
            try
            {
                _connection.FlushOutPackets();
            }
            catch (Exception ex)
            {
                Drop(ex);
            }
        }

        public void Read()
        {
            try
            {
                _connection.ReadAndExecute();
            }
            catch (Exception ex)
            {
                Drop(ex);
            }
        }

        /// <summary>
        /// This only queues the removal; the server takes the client out of its list after the
        /// step's sends.
        /// </summary>
        private void Drop(Exception ex)
        {
            Debug.Log("Client " + PlayerName + " disconnected: " + ex.Message);
            Server.Remove(this);
        }
    }

    public class ClientPacketExecutor : PacketExecutor
    {
        private readonly Client _client;

        public ClientPacketExecutor(Client client)
        {
            _client = client;
        }

        /// <summary>
        /// Only packets meant for the server are accepted; anything else throws, which Read turns
        /// into a drop.
        /// </summary>
        protected override void aExecutePacket(BasePacket packet)
        {
            if (packet is PacketForServer)
                ((PacketForServer)packet).Execute(_client);
            else throw new NotImplementedException(packet.GetType().Name);
        }
    }
}
