/*
 * Turns opcodes read off the wire into new packet objects. It builds the opcode table once, by
 * reflection, on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LLNS
{
    public static class PacketManager
    {
        public static Dictionary<int, Type> TCPpacketTypes;

        public static BasePacket PacketForOpcode(int opcode)
        {
            if (TCPpacketTypes == null)
            {
                var types = new Dictionary<int, Type>();
                // Only the assembly that defines BasePacket is scanned. Each concrete subclass is
                // created once through its parameterless constructor, just to read its opcode.
                foreach (var type in typeof(BasePacket).Assembly.GetTypes())
                {
                    if (!type.IsSubclassOf(typeof(BasePacket)) || type.IsAbstract)
                        continue;
                    var op = ((BasePacket)Activator.CreateInstance(type)).OpCode;
                    // If two packet types share an opcode, the table is not built and the error
                    // names both types.
                    if (types.ContainsKey(op))
                        throw new InvalidOperationException("opcode " + op + " used by " + types[op].Name + " and " + type.Name);
                    types.Add(op, type);
                }
                TCPpacketTypes = types;
            }
            Type packetType;
            if (!TCPpacketTypes.TryGetValue(opcode, out packetType))
                throw new InvalidDataException("unknown opcode " + opcode);
            // A new instance is made per packet, so each Deserialize fills fresh fields.
            return (BasePacket)Activator.CreateInstance(packetType);
        }
    }
}
