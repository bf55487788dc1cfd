/*
 * Drives the game's networking against a Peer at the other end of a real TCP socket on the local
 * address. Peer uses the game's own ConnectionHandler and PacketExecutor, so it frames packets as
 * the game does, and it keeps every packet it receives for the test to inspect. The hosting and
 * joining tests alternate sending packets with running frames until the expected reply arrives.
 * Other tests run the built game as its own process, round-trip a ByteStream and feed the framing
 * code bytes in pieces.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Code;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Maps;
using Assets.Code.Things.SpecialFishes;
using Assets.Code.UI;
using LLNS;
using UnityEngine;
using Xunit;

namespace Tests
{
    // the other side of the game's connection, through the game's own library: it keeps what arrives
    class Peer : PacketExecutor
    {
        /// <summary>
        /// Every packet received, in arrival order. Await only searches this list, so packets that
        /// arrived earlier stay visible to later checks.
        /// </summary>
        public readonly List<BasePacket> Received = new List<BasePacket>();
        public readonly ConnectionHandler Connection;
        public readonly Socket Socket;

        public Peer(Socket socket)
        {
            Socket = socket;
            Connection = new ConnectionHandler(socket, this);
        }

        protected override void aExecutePacket(BasePacket packet) { Received.Add(packet); }

        public void Send(BasePacket packet)
        {
            // Flushing at once means each Send is on the socket before the test goes on.
            Connection.SendPacket(packet);
            Connection.FlushOutPackets();
        }

        // runs the game until a packet of type T has arrived
        public T Await<T>(Game game) where T : BasePacket
        {
            game.Until(() =>
            {
                // Each polling step reads whatever arrived and then runs one game frame; an
                // IOException here means the game closed the connection.
                Connection.ReadAndExecute();
                return Received.OfType<T>().Any();
            });
            // If no T arrived within Until's ten real seconds, First throws and the test fails.
            return Received.OfType<T>().First();
        }
    }

    public class NetTests
    {
        /// <summary>
        /// Asks the system for a free port on the local address and releases it for the game to
        /// use.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Parse(Player.LocalIPAddress()), 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void AHostedMapLetsAPlayerLogInSeeEverythingSpawnAndPlay()
        {
            // Config.port is static, and tests run one at a time, so each networked test picks its
            // own port before the game starts.
            Config.port = FreePort();
            using (var game = new Game())
            {
                game.Do("click Multiplayer", "click Reef", "wait 1");
                // Hosting a map adds a Server component to the map.
                Assert.True(Map.Instance.GetComponent<Server>() != null);

                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(IPAddress.Parse(Player.LocalIPAddress()), Config.port);
                var player = new Peer(socket);
                // The peer logs in as a client under the name Tester.
                player.Send(new LoginPacket { Username = "Tester" });
                var login = player.Await<LoginResponsePacket>(game);
                Assert.True(login.Success);
                Assert.Equal("Reef", login.SceneName);
                Assert.Equal("Welcome to 1st Feed&Grow server.", login.Message);

                player.Send(new LoadingFinishedPacket());
                // Waits for the first ThingUpdatePacket, then inspects the ThingInitPackets
                // received up to that point.
                player.Await<ThingUpdatePacket>(game);
                var things = player.Received.OfType<ThingInitPacket>().ToList();
                // Up to ten fewer inits than the map's active things are accepted.
                Assert.True(things.Count >= Map.Instance.ActiveThings.Count - 10);
                Assert.Contains(things, t => t.reference == "NPCS/Bibos.prefab");

                player.Send(new SpawnRequestPacket("NPCS/Bibos.prefab"));
                // The result's id indexes Map.Instance.Things. The spawned fish takes the player's
                // name and starts at its smallest size.
                var fish = (Bibos)Map.Instance.Things[player.Await<SpawnResultPacket>(game).id];
                Assert.Equal("Tester", fish.name);
                Assert.Equal(fish.MinSize, fish.Scale);

                var there = fish.transform.position + Vector3.up;
                // Moves the fish one unit up with a 90 degree yaw, then starts a bite.
                player.Send(new ClientPlayStatePacket { IsSwimming = true, Position = there, Rotation = new Vector3(0f, 90f, 0f) });
                player.Send(new CastPacket(ThingAction.Type.Bite, true));
                // Frames run until the cast has set an action on the fish.
                game.Until(() => fish.Action != null);
                Assert.True(fish.IsSwimming);
                Assert.True(Vector3.Distance(there, fish.transform.position) < 0.5f);
                Assert.Equal(new Vector3(0f, 90f, 0f), fish.TargetRotation.eulerAngles);
                Assert.IsType<Bite>(fish.Action);
                // The cast comes back to the client as a ThingActionPacket carrying the fish's id
                // and the start flag.
                var cast = player.Await<ThingActionPacket>(game);
                Assert.Equal(fish.ID, cast.id);
                Assert.True(cast.start);

                var shark = Game.All<Shark>().First();
                float health = shark.Health;
                // A bite event aimed at the shark's id is answered with DealDamage and lowers its
                // health.
                player.Send(new ClientEventPacket(ThingAction.Type.Bite, shark.ID));
                Assert.Equal(EventPacket.Event.DealDamage, player.Await<EventPacket>(game)._event);
                Assert.True(shark.Health < health);

                player.Send(new PingPacketForServer());
                // A ping to the server is answered with the player-side ping packet.
                player.Await<PingPacketForPlayer>(game);

                // Closing the client socket makes the server log that the named client
                // disconnected.
                socket.Close();
                game.Until(() => game.Log.ToString().Contains("Client Tester disconnected"));
                Assert.Contains("Client Tester disconnected", game.Log.ToString());
            }
        }

        [Fact]
        public void AJoinedGameLoadsTheServersMapMovesItsThingsAndPlaysTheChosenFishThere()
        {
            Config.port = FreePort();
            // Here the test plays the server and listens on the port before the game joins.
            var listener = new TcpListener(IPAddress.Parse(Player.LocalIPAddress()), Config.port);
            listener.Start();
            try
            {
                using (var game = new Game())
                {
                    game.Do("click Multiplayer", "click Join");
                    // Pending turns true once the game's join attempt has connected.
                    game.Until(() => listener.Pending());
                    var server = new Peer(listener.AcceptSocket());
                    // With no username set, the game logs in under a default name and shows a wait
                    // dialogue.
                    Assert.Equal("No username specified", server.Await<LoginPacket>(game).Username);
                    Assert.Contains("WaitDialogue(Clone)/Label: Waiting for server to respond...", game.Screen());

                    server.Send(new LoginResponsePacket { Success = true, SceneName = "Reef", Message = "Welcome" });
                    // A successful response loads the named scene, and the game reports
                    // LoadingFinished and shows the message in an OK dialogue.
                    server.Await<LoadingFinishedPacket>(game);
                    Assert.Equal("Reef", Application.loadedLevelName);
                    Assert.Contains("OkDialogue(Clone)/Label: Welcome", game.Screen());
                    // A joined game spawns no living entities of its own, only those the server
                    // sends.
                    Assert.Empty(Game.All<LivingEntity>());

                    var start = new Vector3(100f, -10f, 100f);
                    server.Send(new ThingInitPacket { id = 5, reference = "NPCS/Shark.prefab", position = start, scale = 2f });
                    server.Send(new ThingInitPacket { id = 6, reference = "NPCS/Bibos.prefab", position = start, scale = 0.3f });
                    // Frames run until the second init has produced a thing, before either is
                    // inspected.
                    game.Until(() => Map.Instance.Things[6] != null);
                    var shark = Map.Instance.Things[5].transform;
                    // Things driven by the server have kinematic rigidbodies, so physics does not
                    // move them.
                    Assert.True(shark.GetComponent<Rigidbody>().isKinematic);
                    server.Send(new ThingUpdatePacket { id = 5, position = start + Vector3.right * 2f, rotation = new Vector3(0f, 90f, 0f) });
                    // The shark glides toward the update: 0.1 s after it first moves, its x lies
                    // strictly between start and target, and one second later it is within 0.1 of
                    // the target.
                    game.Until(() => shark.position != start);
                    game.Run(0.1f);
                    Assert.InRange(shark.position.x, 100.1f, 101.9f);
                    game.Run(1f);
                    Assert.True(Vector3.Distance(start + Vector3.right * 2f, shark.position) < 0.1f);
                    // The rotation from the update is reached within 2 degrees.
                    Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), shark.rotation) < 2f);

                    // Closes the welcome dialogue, picks Bibos and waits 6 s, past the 5 s respawn
                    // timer set in Game, then presses Space to ask for a spawn.
                    game.Do("click OK", "click Bibos", "wait 6", "key Space");
                    server.Await<SpawnRequestPacket>(game);
                    // Answering with id 6 hands the Bibos that already exists to the player
                    // controller.
                    server.Send(new SpawnResultPacket { id = 6 });
                    game.Until(() => PlayerController.Instance != null);
                    Assert.Same(Map.Instance.Things[6], PlayerController.Instance.CurrentLivingEntity);

                    // Holding W and the left mouse button half a second each makes the game report
                    // swimming and a bite cast.
                    game.Do("key W 0.5", "key Mouse0 0.5");
                    server.Await<CastPacket>(game);
                    Assert.Contains(server.Received.OfType<ClientPlayStatePacket>(), p => p.IsSwimming);
                    Assert.Contains(server.Received.OfType<CastPacket>(), c => c.a == ThingAction.Type.Bite && c.start);

                    // A TakeDamage of 0.1 sent for id 5 shows up as a BonusLabel reading -10.
                    server.Send(new EventPacket { _event = EventPacket.Event.TakeDamage, id = 5, value = 0.1f });
                    var ping = server.Await<PingPacketForServer>(game);
                    // The ping is answered from its own request, and the FPS label then shows a
                    // round trip in ms.
                    server.Send(new PingPacketForPlayer(ping));
                    game.Until(() => game.Screen().Contains("BonusLabel(Clone)/Text: -10") && game.Screen().Contains("Ping: "));
                    Assert.Contains("BonusLabel(Clone)/Text: -10", game.Screen());
                    Assert.Matches("text UI/FPS: FPS: [0-9]+ \\| Ping: [0-9]+ms", game.Screen());

                    // Losing the server returns the game to the main menu and removes the Player.
                    server.Socket.Close();
                    game.Until(() => Application.loadedLevelName == "MainMenu");
                    Assert.Equal("MainMenu", Application.loadedLevelName);
                    Assert.False(Player.Exists);
                }
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void JoiningWhereNobodyListensSaysSoAndTheGameGoesOn()
        {
            // Runs the built game under mono as its own process with a fresh prefs file. Commands
            // go in through standard input, and screen dumps are read from standard output.
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FeedAndGrow.exe");
            // The join target is the local address, where no server is listening for this process.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" --join " + Player.LocalIPAddress() + " --prefs \"" + Path.GetTempFileName() + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                // The first screen dump is taken while the attempt runs, the second after waiting
                // 20 for it to fail; quit then ends the process.
                process.StandardInput.Write("click Multiplayer\nclick Join\nwait 1\nscreen\nwait 20\nscreen\nquit\n");
                process.StandardInput.Close();
                process.ErrorDataReceived += (s, e) => { };
                // Standard error is read and thrown away asynchronously, so a full error pipe
                // cannot stall the process while the test reads standard output to its end.
                process.BeginErrorReadLine();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Contains("text WaitDialogue(Clone)/Label: Attempting to connect to: | " + Player.LocalIPAddress(), output);
                Assert.Contains("text OkDialogue(Clone)/Label: Couldn't connect to: | " + Player.LocalIPAddress(), output);
                // Exit code 0 shows the game went on normally after the failed join.
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void AByteStreamReadsBackWhatWasWrittenInOrder()
        {
            var written = new ByteStream();
            // Writes one value of each encoding; the reads below must follow the same order.
            written.AddByte(200);
            // -3 is stored as byte 253 and only comes back as -3 through the signed GetByte.
            written.AddByte(-3);
            written.AddShort(-1234);
            // 40000 does not fit a signed short, so it is read back as unsigned.
            written.AddShort(40000);
            written.AddLong(long.MinValue + 1);
            written.AddFlag(true);
            written.AddFlag(false);
            written.AddString("Fisch über alles");
            written.AddFloat4B(-3.25f);
            // Two-byte floats come back within 0.01; 12.345 is stored as 12345 thousandths.
            foreach (var f in new[] { 0f, 0.01f, 12.345f, 50f }) written.AddFloat2B(f);
            written.AddPosition12B(new Vector3(1.5f, -2.25f, 1000f));
            // With max 256, one step is about 0.0078, well inside the 0.02 tolerance.
            written.AddPosition6B(new Vector3(12.3f, -5.5f, 255.9f), 256);
            // With max 360, x 370 wraps to 10, reads back as 9.84, and y -90 wraps to 270, giving
            // the expected (10, 270, 45).
            written.AddPosition3B(new Vector3(370f, -90f, 45f), 360);

            var read = new ByteStream(written.ToArray());
            Assert.Equal(200, read.GetUnsignedByte());
            Assert.Equal(-3, read.GetByte());
            Assert.Equal(-1234, read.GetShort());
            Assert.Equal(40000, read.GetUnsignedShort());
            Assert.Equal(long.MinValue + 1, read.GetLong());
            Assert.True(read.GetBitArray()[0]);
            Assert.False(read.GetBitArray()[0]);
            Assert.Equal("Fisch über alles", read.GetString());
            Assert.Equal(-3.25f, read.GetFloat4B());
            foreach (var f in new[] { 0f, 0.01f, 12.345f, 50f }) Assert.InRange(read.GetFloat2B(), f - 0.01f, f + 0.01f);
            Assert.Equal(new Vector3(1.5f, -2.25f, 1000f), read.GetPosition12B());
            Assert.True(Vector3.Distance(new Vector3(12.3f, -5.5f, 255.9f), read.GetPosition6B(256)) < 0.02f);
            Assert.True(Vector3.Distance(new Vector3(10f, 270f, 45f), read.GetPosition3B(360)) < 2.5f);
            // Everything written has been read, so one more byte throws.
            Assert.ThrowsAny<Exception>(() => read.GetByte());
        }

        [Fact]
        public void PacketsArrivingInPiecesWaitForTheRestAndUnknownOpcodesOrClosedConnectionsThrow()
        {
            var address = IPAddress.Parse(Player.LocalIPAddress());
            var listener = new TcpListener(address, 0);
            listener.Start();
            // A real socket pair on the local address; the listener stops once its single
            // connection is accepted.
            var sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sender.Connect(address, ((IPEndPoint)listener.LocalEndpoint).Port);
            var receiver = new Peer(listener.AcceptSocket());
            listener.Stop();
            Action<IEnumerable<byte>> deliver = bytes =>
            {
                sender.Send(bytes.ToArray());
                // The pause lets the bytes arrive before the receiver polls, since ReadAndExecute
                // does not wait.
                Thread.Sleep(100);
            };

            var body = new LoginPacket { Username = "Fisch" }.Serialize();
            // Builds a frame by hand as ConnectionHandler would. The checks below rely on opcode 1
            // being LoginPacket's.
            var packet = new List<byte> { 1 };
            packet.AddRange(BitConverter.GetBytes((ushort)body.Length));
            packet.AddRange(body);
            // Two bytes are not yet a 3-byte header, and six bytes are a header with only part of
            // the body, so nothing runs.
            deliver(packet.Take(2));
            receiver.Connection.ReadAndExecute();
            deliver(packet.Skip(2).Take(4));
            receiver.Connection.ReadAndExecute();
            Assert.Empty(receiver.Received);
            // The rest of the first packet and a whole second one arrive together, and both run in
            // one call.
            deliver(packet.Skip(6).Concat(packet));
            receiver.Connection.ReadAndExecute();
            Assert.Equal(new[] { "Fisch", "Fisch" }, receiver.Received.Cast<LoginPacket>().Select(p => p.Username));
            // BytesRecieved counts every byte read, which is both frames in full.
            Assert.Equal(2 * packet.Count, receiver.Connection.BytesRecieved);

            // Opcode 250 with an empty body is a complete frame that the test expects no packet
            // type to claim, so the lookup throws.
            deliver(new byte[] { 250, 0, 0 });
            Assert.Throws<InvalidDataException>(() => receiver.Connection.ReadAndExecute());
            sender.Close();
            Thread.Sleep(100);
            // The closed-connection check runs before Execute, so the unknown frame still at the
            // front of the buffer does not raise InvalidDataException first.
            Assert.Throws<IOException>(() => receiver.Connection.ReadAndExecute());
        }
    }
}
