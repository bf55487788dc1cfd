/*
 * Carries a username from client to server. The server stores the name on the connection and
 * replies with a successful login response naming the scene it currently has loaded, which tells
 * the client what to load.
 */
using LLNS;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class LoginPacket : PacketForServer
    {
        public string Username { get; set; }

        protected override int GetOpCode()
        {
            return 1;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddString(Username);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            Username = bytestream.GetString();
        }

        public override void Execute(Client client)
        {
            // Later becomes the object name of the fish spawned for this client.
            client.PlayerName = Username;
            UnityEngine.Debug.Log("Client with username: " + Username + " has connected.");
            client.AddPacket(new LoginResponsePacket
                                 {
                                     Message = "Welcome to 1st Feed&Grow server.",
                                     Success = true,
                                     SceneName = UnityEngine.Application.loadedLevelName,
                                 });
        }
    }
}
