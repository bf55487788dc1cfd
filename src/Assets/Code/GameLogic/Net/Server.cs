using System;
using System.Collections.Generic;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Libaries.LLNSUnity.Net;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;
using Random = System.Random;

namespace Assets.Code.GameLogic.Net
{
    public class Server : aServer
    {
        public static bool Active = false;
        private ConnectionHandler _connectionHandler;
        System.Net.Sockets.Socket socket;
        List<Client> Clients;
        List<Client> ClientsToremove;

        protected void Awake()
        {
            Active = true;
        }

        protected void OnDestroy()
        {
            Active = false;
            socket.Close();
        }

        protected override void Start()
        {
            base.Start();
            Debug.Log("staring local server");

            Clients = new List<Client>();
            ClientsToremove = new List<Client>();

            socket = CreateServerSocket(Config.port);

            // EVENTS
            Map.Instance.OnAdd += (thing) =>
                                      {
                                          var at = thing as ActiveThing;
                                          if (at != null)
                                          {
                                              var account = new ThingInitPacket(at);
                                              foreach (var item in Clients)
                                              {
                                                  if (item.HasLoadedMap)
                                                      item.AddPacket(account);
                                              }

                                              at.OnScale += (f) =>
                                                                {
                                                                    var account2 = new ThingScalePacket(at);
                                                                    foreach (var item in Clients)
                                                                    {
                                                                        if (item.HasLoadedMap)
                                                                            item.AddPacket(account2);
                                                                    }
                                                                };

                                              if (at is LivingEntity)
                                              {
                                                  var le = at as LivingEntity;
                                                  le.OnCast += (type, b) =>
                                                                   {
                                                                       var account3 = new ThingActionPacket(le, type, b);
                                                                       foreach (var item in Clients)
                                                                       {
                                                                           if (item.HasLoadedMap)
                                                                               item.AddPacket(account3);
                                                                       }
                                                                   };
                                              }
                                          }
                                      };
            Map.Instance.OnRemove += (thing) =>
                                         {
                                             if (thing is ActiveThing)
                                             {
                                                 var account = new ThingDestroyPacket((thing as ActiveThing));
                                                 foreach (var item in Clients)
                                                 {
                                                     if (item.HasLoadedMap)
                                                         item.AddPacket(account);
                                                 }
                                             }
                                         };
        }

        protected System.Net.Sockets.Socket CreateServerSocket(int port)
        {
            System.Net.Sockets.Socket serverSocket = new System.Net.Sockets.Socket(
                System.Net.Sockets.AddressFamily.InterNetwork,
                System.Net.Sockets.SocketType.Stream,
                System.Net.Sockets.ProtocolType.Tcp);

            serverSocket.Blocking = false;
            serverSocket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Player.LocalIPAddress()), port));
            serverSocket.Listen(10);
            return serverSocket;
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // ACCEPT ALL CONNECTIONS ==========
            ConnectionManager.AcceptConnections(socket);

            // READ ACTIONS ==========
            foreach (var item in Clients)
            {
                item.Read();
            }

            // SEND ACTIONS ==========
            var actions = new List<PacketForPlayer>();
            float sendBytes = Time.time;

            foreach (var item in Map.Instance.ActiveThings)
            {
                if (item != null && item.WasUpdate)
                {
                    PacketForPlayer packet = null;

                    packet = new ThingUpdatePacket(item);

                    actions.Add(packet);

                    item.ClearUpdate();
                }

            }

            // ALLOW SENDING ==========
            foreach (var item in Clients)
            {
                if (item.HasLoadedMap)
                {
                    foreach (var packet in actions)
                    {
                        item.AddPacket(packet);
                    }
                }
            }

            // ACTUAL SENDING ==========
            foreach (var item in Clients)
            {
                item.Send();
            }

            // REMOVE DISCONNECTED ==========
            foreach (var item in ClientsToremove)
            {
                Clients.Remove(item);
            }
        }

        public override void Remove(Client client)
        {
            ClientsToremove.Add(client);
        }

        public override Assets.Code.Libaries.LLNSUnity.Net.aClient GetFreeServerClient(System.Net.Sockets.Socket newConnection)
        {
            var client = new Client();
            client.Initialize(newConnection);
            client.Server = this;
            return client;
        }

        public override void AddClient(Libaries.LLNSUnity.Net.aClient client)
        {
            Debug.Log("Client connected.");
            Clients.Add((Client)client);
        }
    }
}
