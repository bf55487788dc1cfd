/*
 * A growable byte list with a read cursor: Add methods append values and Get methods take them
 * from the front. A reader must call the Get methods in the same order the writer used the Add
 * methods. Numbers go through BitConverter, so they use the machine's byte order. The 2-byte float
 * and the 6-byte and 3-byte positions trade range or precision for size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace LLNS
{
    public class ByteStream
    {
        private readonly List<byte> _bytes;
        /// <summary>
        /// Index of the next unread byte; it only moves forward, and appending does not change it.
        /// </summary>
        private int _read;

        public ByteStream()
        {
            _bytes = new List<byte>();
        }

        public ByteStream(byte[] bytes)
        {
            _bytes = new List<byte>(bytes);
        }

        public byte[] ToArray()
        {
            return _bytes.ToArray();
        }

        private byte[] Take(int count)
        {
            if (_read + count > _bytes.Count)
                throw new ArgumentOutOfRangeException("count", "read past the end of the stream");
            var result = _bytes.GetRange(_read, count).ToArray();
            _read += count;
            return result;
        }

        public void AddByte(int value) { _bytes.Add((byte)value); }
        /// <summary>
        /// The sbyte cast makes this read signed: a stored 253 reads as -3, while GetUnsignedByte
        /// gives 253.
        /// </summary>
        public int GetByte() { return (sbyte)Take(1)[0]; }
        public int GetUnsignedByte() { return Take(1)[0]; }

        /// <summary>
        /// Only the low 16 bits are kept: 40000 is stored as is, and only GetUnsignedShort reads it
        /// back as 40000.
        /// </summary>
        public void AddShort(int value) { _bytes.AddRange(BitConverter.GetBytes((short)value)); }
        public int GetShort() { return BitConverter.ToInt16(Take(2), 0); }
        public int GetUnsignedShort() { return BitConverter.ToUInt16(Take(2), 0); }

        public void AddLong(long value) { _bytes.AddRange(BitConverter.GetBytes(value)); }
        public long GetLong() { return BitConverter.ToInt64(Take(8), 0); }

        public void AddFlag(bool value) { AddByte(value ? 1 : 0); }
        /// <summary>
        /// A flag is one byte, and its bit 0 becomes element 0 of the BitArray, so a written true
        /// reads as element 0 set.
        /// </summary>
        public BitArray GetBitArray() { return new BitArray(Take(1)); }

        public void AddString(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The prefix counts UTF-8 bytes, not characters, as an unsigned 16-bit value; a null
            // string is written as an empty one.
            _bytes.AddRange(BitConverter.GetBytes((ushort)bytes.Length));
            _bytes.AddRange(bytes);
        }
        public string GetString() { return Encoding.UTF8.GetString(Take(GetUnsignedShort())); }

        public void AddFloat4B(float value) { _bytes.AddRange(BitConverter.GetBytes(value)); }
        public float GetFloat4B() { return BitConverter.ToSingle(Take(4), 0); }

        // thousandths over 0..65
        public void AddFloat2B(float value) { _bytes.AddRange(BitConverter.GetBytes((ushort)Mathf.Clamp((float)Math.Round(value * 1000f), 0f, ushort.MaxValue))); }
        /// <summary>
        /// A stored 12345 reads as 12.345. Negative inputs were written as 0, and inputs over
        /// 65.535 as 65.535.
        /// </summary>
        public float GetFloat2B() { return GetUnsignedShort() / 1000f; }

        public void AddPosition12B(Vector3 v)
        {
            AddFloat4B(v.x);
            AddFloat4B(v.y);
            AddFloat4B(v.z);
        }
        public Vector3 GetPosition12B() { return new Vector3(GetFloat4B(), GetFloat4B(), GetFloat4B()); }

        // each axis a signed 16-bit share of max
        public void AddPosition6B(Vector3 v, int max)
        {
            // Each axis becomes its share of max scaled to 32767. With max 256, x 12.3 gives
            // round(12.3 / 256 * 32767) = 1574; values beyond plus or minus max are clamped.
            AddShort((int)Mathf.Clamp((float)Math.Round(v.x / max * short.MaxValue), short.MinValue, short.MaxValue));
            AddShort((int)Mathf.Clamp((float)Math.Round(v.y / max * short.MaxValue), short.MinValue, short.MaxValue));
            AddShort((int)Mathf.Clamp((float)Math.Round(v.z / max * short.MaxValue), short.MinValue, short.MaxValue));
        }
        public Vector3 GetPosition6B(int max)
        {
            // C# evaluates arguments left to right, so the three GetShort calls read x, y and z in
            // the order they were written.
            return new Vector3(GetShort() * (float)max / short.MaxValue, GetShort() * (float)max / short.MaxValue, GetShort() * (float)max / short.MaxValue);
        }

        // each axis one byte of [0, max)
        public void AddPosition3B(Vector3 v, int max)
        {
            // Mathf.Repeat first wraps each axis into [0, max). With max 360, 370 becomes 10 and
            // 10 / 360 * 256 gives byte 7, while -90 becomes 270 and then byte 192.
            AddByte((int)(Mathf.Repeat(v.x, max) / max * 256f) & 255);
            AddByte((int)(Mathf.Repeat(v.y, max) / max * 256f) & 255);
            AddByte((int)(Mathf.Repeat(v.z, max) / max * 256f) & 255);
        }
        public Vector3 GetPosition3B(int max)
        {
            // One byte step is max / 256, which is 1.40625 for 360. Byte 7 reads back as 9.84, so
            // values come back rounded down to a step.
            return new Vector3(GetUnsignedByte() * max / 256f, GetUnsignedByte() * max / 256f, GetUnsignedByte() * max / 256f);
        }
    }
}
