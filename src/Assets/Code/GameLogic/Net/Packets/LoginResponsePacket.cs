/*
 * Server reply to a login. It makes the client load the named scene, then show the message and
 * report to the server that loading has finished.
 */
using LLNS;

namespace Assets.Code.GameLogic.Net.Packets
{
    public class LoginResponsePacket : PacketForPlayer
    {
        public string SceneName = string.Empty;
        public string Message = string.Empty;
        public bool Success;
        public long TIME_MS;

        protected override int GetOpCode()
        {
            return 2;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            // The scene name is written only on success, so the reader checks the same flag before
            // reading it; otherwise the message would be read from the wrong bytes.
            bytestream.AddFlag(Success);
            if (Success)
                bytestream.AddString(SceneName);
            bytestream.AddString(Message);
        }

        protected override void deSerialize(ByteStream bytestream)
        {
            Success = bytestream.GetBitArray()[0];
            if (Success)
                SceneName = bytestream.GetString();
            Message = bytestream.GetString();
        }

        public override void Execute()
        {
            // Assigned before Load so the loading screen has it ready. It replies with
            // LoadingFinishedPacket, which makes the server send the map snapshot.
            Assets.Code.UI.LoadingScreen.OnLoad = () =>
                                          {
                                              Dialogue.ShowOk(Message);
                                              Generic.Monosingleton<Player>.Instance.SendToServer(new LoadingFinishedPacket());
                                          };   
            Assets.Code.UI.LoadingScreen.Load(SceneName);
        }
    }
}
