/*
 * A Unity server component puts itself in a static slot on Start, and AcceptConnections uses that
 * slot to turn each waiting socket on a listener into a client. Subclasses decide how those
 * clients are built, added and removed.
 */
using System.Net.Sockets;
using Assets.Code.GameLogic.Net;
using UnityEngine;

namespace Assets.Code.Libaries.LLNSUnity.Net
{
    public abstract class aServer : MonoBehaviour
    {
        protected virtual void Start()
        {
            ConnectionManager.Server = this;
        }

        protected virtual void FixedUpdate()
        {
        }

        public abstract void Remove(Client client);

        public abstract aClient GetFreeServerClient(Socket newConnection);

        public abstract void AddClient(aClient client);
    }

    public abstract class aClient
    {
    }

    public static class ConnectionManager
    {
        public static aServer Server;

        public static void AcceptConnections(Socket listener)
        {
            // A zero timeout makes Poll return at once, so only connections already waiting are
            // accepted and the loop never blocks; nothing is accepted while no server is set.
            while (Server != null && listener.Poll(0, SelectMode.SelectRead))
            {
                var connection = listener.Accept();
                connection.Blocking = true;
                Server.AddClient(Server.GetFreeServerClient(connection));
            }
        }
    }
}
