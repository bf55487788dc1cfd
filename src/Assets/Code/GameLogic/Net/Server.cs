/*
 * Local game server built on aServer. Start opens a non-blocking listening socket on this host's
 * IPv4 address and subscribes to map events, so additions, scale changes, casts and removals
 * become packets queued for each client that has loaded the map. Each FixedUpdate accepts
 * connections, reads all clients, builds a ThingUpdatePacket for each changed active thing, queues
 * those to loaded clients, sends every client's queue and then drops clients marked for removal.
 * New clients come from GetFreeServerClient and join the list through AddClient.
 */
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
        /// <summary>
        /// Static, so other code can tell whether a server instance exists; set in Awake and
        /// cleared in OnDestroy.
        /// </summary>
        public static bool Active = false;
        private ConnectionHandler _connectionHandler;
        System.Net.Sockets.Socket socket;
        List<Client> Clients;
        /// <summary>
        /// Removed clients collect here instead of leaving Clients at once, so Clients is not
        /// changed while FixedUpdate iterates it.
        /// </summary>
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
                                              // A single packet instance is shared by all clients.
                                              var initPacket = new ThingInitPacket(at);
                                              foreach (var item in Clients)
                                              {
                                                  // Clients still loading are skipped here; they
                                                  // receive the thing later from the snapshot sent in
                                                  // LoadingFinishedPacket.
                                                  if (item.HasLoadedMap)
                                                      item.AddPacket(initPacket);
                                              }

                                              at.OnScale += (f) =>
                                                                {
                                                                    // Built when the event fires, so it carries the
                                                                    // scale at that moment.
                                                                    var scalePacket = new ThingScalePacket(at);
                                                                    foreach (var item in Clients)
                                                                    {
                                                                        if (item.HasLoadedMap)
                                                                            item.AddPacket(scalePacket);
                                                                    }
                                                                };

                                              if (at is LivingEntity)
                                              {
                                                  var le = at as LivingEntity;
                                                  le.OnCast += (type, b) =>
                                                                   {
                                                                       var actionPacket = new ThingActionPacket(le, type, b);
                                                                       foreach (var item in Clients)
                                                                       {
                                                                           if (item.HasLoadedMap)
                                                                               item.AddPacket(actionPacket);
                                                                       }
                                                                   };
                                              }
                                          }
                                      };
            Map.Instance.OnRemove += (thing) =>
                                         {
                                             if (thing is ActiveThing)
                                             {
                                                 var destroyPacket = new ThingDestroyPacket((thing as ActiveThing));
                                                 foreach (var item in Clients)
                                                 {
                                                     if (item.HasLoadedMap)
                                                         item.AddPacket(destroyPacket);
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

            // Non-blocking, so calls on this socket return immediately instead of waiting for a
            // connection.
            serverSocket.Blocking = false;
            serverSocket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Player.LocalIPAddress()), port));
            // Allows up to 10 pending connections in the backlog.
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

            // Only things with WasUpdate set produce a packet. ClearUpdate resets the flag so an
            // unchanged thing is not sent again next tick.
            foreach (var item in Map.Instance.ActiveThings)
            {
                if (item != null && item.WasUpdate)
                {
                    actions.Add(new ThingUpdatePacket(item));

                    item.ClearUpdate();
                }

            }

            // ALLOW SENDING ==========
            foreach (var item in Clients)
            {
                // Clients that have not loaded the map skip these update packets.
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
                // Sending comes after all queuing in the tick, so packets queued during reading
                // and update building go out together.
                item.Send();
            }

            // REMOVE DISCONNECTED ==========
            foreach (var item in ClientsToremove)
            {
                Clients.Remove(item);
            }
        }

        /// <summary>
        /// Only marks the client; FixedUpdate removes it after the send step.
        /// </summary>
        public override void Remove(Client client)
        {
            ClientsToremove.Add(client);
        }

        /// <summary>
        /// Builds a Client for an accepted socket and links it back to this server.
        /// </summary>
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
