using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Net.Packets
{
    /// <summary>
    /// The player's own movement state, which the server applies to that player's fish as given.
    /// </summary>
    public class ClientPlayStatePacket : PacketForServer
    {
        public bool IsSwimming;
        public bool IsSprinting;
        public Vector3 Position;
        public Vector3 Rotation;

        protected override int GetOpCode()
        {
            return 7;
        }

        protected override void enSerialize(ByteStream bytestream)
        {
            bytestream.AddFlag(IsSwimming);
            bytestream.AddFlag(IsSprinting);
            bytestream.AddPosition12B(Position);
            bytestream.AddPosition12B(Rotation);
        }

        /// <summary>
        /// The read order must mirror enSerialize: two flags, then position and rotation in 12
        /// bytes each. Each flag is element 0 of its own bit array.
        /// </summary>
        protected override void deSerialize(ByteStream bytestream)
        {
            IsSwimming = bytestream.GetBitArray()[0];
            IsSprinting = bytestream.GetBitArray()[0];
            Position = bytestream.GetPosition12B();
            Rotation = bytestream.GetPosition12B();
        }

        /// <summary>
        /// The position moves through the rigidbody, while the rotation is only set as a target.
        /// </summary>
        public override void Execute(Client client)
        {
            if (client.Fish == null)
                return;

            client.Fish.IsSwimming = IsSwimming;
            client.Fish.IsSprinting = IsSprinting;
            client.Fish.rigidbody.MovePosition(Position);
            client.Fish.TargetRotation = Quaternion.Euler(Rotation);
        }
    }
}
