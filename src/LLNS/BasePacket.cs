/*
 * Base of every packet. Subclasses give an opcode and write or read their fields on a ByteStream.
 * Serialize returns only the body, and ConnectionHandler adds the opcode and length header.
 */
namespace LLNS
{
    public abstract class BasePacket
    {
        protected abstract int GetOpCode();
        protected abstract void enSerialize(ByteStream bytestream);
        protected abstract void deSerialize(ByteStream bytestream);

        public int OpCode
        {
            get { return GetOpCode(); }
        }

        public byte[] Serialize()
        {
            var stream = new ByteStream();
            enSerialize(stream);
            return stream.ToArray();
        }

        public void Deserialize(ByteStream bytestream)
        {
            deSerialize(bytestream);
        }
    }
}
