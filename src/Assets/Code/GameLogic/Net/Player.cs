/*
 * Client-side connection singleton. Connect opens a TCP socket on a worker thread while a
 * coroutine polls every 0.2 s, up to 100 times, for a connected socket and a ConnectionHandler,
 * then fires OnConnect or OnFailedToConnect. Each frame in play mode, Update reads and executes
 * incoming packets through PlayerPacketExecutor, tracks received bytes per second and sends a ping
 * on roughly 3% of frames. Any exception drops the connection and returns to the main menu.
 * Outside play mode, Update fills an opcode-to-packet-name table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Generic;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net
{
    public class Player : Monosingleton<Player>
    {
        private Socket socket;
        public ConnectionHandler ServerConnection;
        public long LOGIN_MS { get; set; }
        public long Ping { get; set; }

        void Start()
        {
        }

        public event Action OnConnect;
        public event Action OnFailedToConnect;
        public void Connect(string address)
        {
            if (Application.isPlaying)
            {
                try
                {
                    int serverPort = Config.port;
                    // Socket.Connect blocks, so it runs on its own thread instead of the frame
                    // loop.
                    var t = new Thread(() =>
                    {
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        socket.Connect(IPAddress.Parse(address), serverPort);
                        ServerConnection = new ConnectionHandler(socket, new PlayerPacketExecutor());
                    });
                    t.Start();
                    // Polling at 0.2 s for up to 100 rounds gives the connect roughly 20 seconds
                    // before it counts as failed.
                    StartCoroutine(_timeout(0.2f, t));
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        IEnumerator _timeout(float time, Thread thread)
        {
            for (int i = 0; i < 100; i++)
            {
                // ServerConnection is assigned last in the worker thread, so all three checks
                // together mean the connection is fully set up.
                if (socket != null && socket.Connected && ServerConnection != null)
                {
                    if (OnConnect != null)
                        OnConnect();
                    // Clearing the event means each subscriber runs at most once per connect
                    // attempt.
                    OnConnect = null;
                    thread.Abort();
                    yield break;
                }
                yield return new WaitForSeconds(time);
            }

            if (OnFailedToConnect != null)
                OnFailedToConnect();
            OnFailedToConnect = null;
            thread.Abort();
            if (socket != null)
                socket.Close();
        }

        void Update()
        {
            if (Application.isPlaying)
            {
                try
                {
                    if (ServerConnection != null)
                    {
                        ServerConnection.ReadAndExecute();

                        dt += Time.deltaTime;
                        // With updateRate 1 the window is one second. dt keeps the remainder, so
                        // 1.3 s of frames leaves 0.3 s toward the next window.
                        if (dt > 1 / updateRate)
                        {
                            ServerInBytes = (int)(ServerInBytes + ServerConnection.BytesRecieved);
                            // Bytes received divided by the elapsed window; for example, 5000
                            // bytes over 1.25 s gives 4000.
                            ServerInBytes = (int)(ServerConnection.BytesRecieved / dt);
                            // Reset so the next window counts only new bytes.
                            ServerConnection.BytesRecieved = 0;
                            dt -= 1 / updateRate;
                        }

                        // random ping/pong
                        if (UnityEngine.Random.Range(0, 100) < 3)
                            SendToServer(new PingPacketForServer());
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    // Any error while reading or executing closes the socket, destroys this object
                    // and loads the MainMenu scene.
                    socket.Close();
                    Destroy(gameObject);
                    Application.LoadLevel("MainMenu");
                }
            }

            // Outside play mode this fills the table once, because opcodes[1] is no longer empty
            // after the first pass.
            if (!Application.isPlaying && string.IsNullOrEmpty(opcodes[1]))
            {
                PacketManager.PacketForOpcode(1);//this will initialize the packet manager
                foreach (var item in PacketManager.TCPpacketTypes)
                {
                    opcodes[item.Key] = item.Value.Name;
                }
            }
        }

        public void SendToServer(PacketForServer packet)
        {
            if (ServerConnection != null)
            {
                if (packet != null)
                {
                    // Each send is flushed at once, so packets go out immediately instead of
                    // waiting for a batch.
                    ServerConnection.SendPacket(packet);

                    ServerConnection.FlushOutPackets();
                }
                else
                    Debug.LogError("attempted to send a null packet.");
            }
            else
                Debug.LogError("Invalid connection");
        }

        public int ServerInBytes;
        private float updateRate = 1;
        float _lastDebug;
        float dt;

        /// <summary>
        /// Returns the first IPv4 address of this host, or an empty string if there is none. Server
        /// binds its listening socket to this address.
        /// </summary>
        public static string LocalIPAddress()
        {
            IPHostEntry host;
            string localIP = string.Empty;
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip.ToString();
                    break;
                }
            }
            return localIP;

        }

        //Opcodes
        public string[] opcodes = new string[256];

    }

    /// <summary>
    /// Client-side executor that accepts only PacketForPlayer types. Anything else throws, which
    /// Player.Update catches and treats as a lost connection.
    /// </summary>
    public class PlayerPacketExecutor : PacketExecutor
    {
        protected override void aExecutePacket(BasePacket packet)
        {
            if (packet is PacketForPlayer)
                ((PacketForPlayer) packet).Execute();
            else throw new NotImplementedException(packet.GetType().Name);
        }
    }
}
