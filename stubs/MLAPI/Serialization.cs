// Stand-in for the MLAPI library's serialization (MLAPI.Serialization): a bit stream with its writer and reader, packed ints and strings.
using System;
using System.IO;
using UnityEngine;

namespace MLAPI.Serialization
{
    public class NetworkBuffer : Stream
    {
        byte[] data = new byte[16];
        public NetworkBuffer() { }
        public NetworkBuffer(byte[] bytes) { data = (byte[])bytes.Clone(); BitLength = (ulong)bytes.Length << 3; }
        public ulong BitPosition { get; set; }
        public ulong BitLength { get; private set; }
        public bool BitAligned => (BitPosition & 7) == 0;
        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => (long)((BitLength + 7) >> 3);
        public override long Position { get => (long)((BitPosition + 7) >> 3); set => BitPosition = (ulong)value << 3; }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => Position = (origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.Current ? Position : Length) + offset;
        public override void SetLength(long value) { Grow((ulong)value << 3); BitLength = (ulong)value << 3; BitPosition = Math.Min(BitPosition, BitLength); }
        public byte[] ToArray() { var a = new byte[Length]; Array.Copy(data, a, a.Length); return a; }
        public byte[] GetBuffer() => data;

        void Grow(ulong bits)
        {
            if ((bits + 7) >> 3 > (ulong)data.Length) Array.Resize(ref data, Math.Max(data.Length * 2, (int)((bits + 7) >> 3)));
        }

        public void WriteBit(bool bit)
        {
            Grow(BitPosition + 1);
            int i = (int)(BitPosition >> 3), m = 1 << (int)(BitPosition & 7);
            data[i] = (byte)(bit ? data[i] | m : data[i] & ~m);
            if (++BitPosition > BitLength) BitLength = BitPosition;
        }

        public bool ReadBit()
        {
            if (BitPosition >= BitLength) throw new EndOfStreamException();
            bool bit = (data[BitPosition >> 3] & (1 << (int)(BitPosition & 7))) != 0;
            BitPosition++;
            return bit;
        }

        public override void WriteByte(byte value)
        {
            for (int i = 0; i < 8; i++) WriteBit((value >> i & 1) != 0);
        }

        public override int ReadByte()
        {
            if (BitPosition + 8 > BitLength) return -1;
            int v = 0;
            for (int i = 0; i < 8; i++) if (ReadBit()) v |= 1 << i;
            return v;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int n = 0;
            for (int b; n < count && (b = ReadByte()) >= 0; n++) buffer[offset + n] = (byte)b;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++) WriteByte(buffer[offset + i]);
        }

        public void WritePadBits() { while (!BitAligned) WriteBit(false); }
        public void SkipPadBits() { while (!BitAligned) ReadBit(); }
    }

    public class NetworkWriter
    {
        readonly Stream sink;
        NetworkBuffer Bits => sink as NetworkBuffer;
        public NetworkWriter(Stream stream) { sink = stream; }

        public void WriteBit(bool bit) => Bits.WriteBit(bit);
        public void WriteBool(bool value) { if (Bits != null) Bits.WriteBit(value); else sink.WriteByte((byte)(value ? 1 : 0)); }
        public void WritePadBits() => Bits?.WritePadBits();
        public void WriteByte(byte value) => sink.WriteByte(value);
        public void WriteUInt32(uint value) { for (int i = 0; i < 32; i += 8) sink.WriteByte((byte)(value >> i)); }
        public void WriteInt32(int value) => WriteUInt32((uint)value);
        public void WriteSingle(float value) => WriteUInt32(BitConverter.SingleToUInt32Bits(value));
        public void WriteVector3(Vector3 v) { WriteSingle(v.x); WriteSingle(v.y); WriteSingle(v.z); }
        public void WriteInt32Packed(int value) => WriteUInt64Packed((uint)((value << 1) ^ (value >> 31)));
        public void WriteUInt16Packed(ushort value) => WriteUInt64Packed(value);
        public void WriteUInt32Packed(uint value) => WriteUInt64Packed(value);

        // One byte up to 240, two up to 2287, three up to 67823, else a length byte (250-255) and 3-8 little-endian bytes.
        public void WriteUInt64Packed(ulong v)
        {
            if (v <= 240) WriteByte((byte)v);
            else if (v <= 2287) { WriteByte((byte)(((v - 240) >> 8) + 241)); WriteByte((byte)(v - 240)); }
            else if (v <= 67823) { WriteByte(249); WriteByte((byte)((v - 2288) >> 8)); WriteByte((byte)(v - 2288)); }
            else
            {
                int n = 3;
                while (n < 8 && v >> (n * 8) != 0) n++;
                WriteByte((byte)(247 + n));
                for (int i = 0; i < n; i++) WriteByte((byte)(v >> (i * 8)));
            }
        }

        // A null string is written as an empty one.
        public void WriteStringPacked(string s)
        {
            s ??= "";
            WriteUInt32Packed((uint)s.Length);
            foreach (char c in s) WriteUInt32Packed(c);
        }
    }

    public class NetworkReader
    {
        readonly Stream source;
        NetworkBuffer Bits => source as NetworkBuffer;
        public NetworkReader(Stream stream) { source = stream; }

        public bool ReadBit() => Bits.ReadBit();
        public bool ReadBool() => Bits != null ? Bits.ReadBit() : ReadByte() != 0;
        public void SkipPadBits() => Bits?.SkipPadBits();

        public byte ReadByte()
        {
            int b = source.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return (byte)b;
        }

        public uint ReadUInt32() { uint v = 0; for (int i = 0; i < 32; i += 8) v |= (uint)ReadByte() << i; return v; }
        public int ReadInt32() => (int)ReadUInt32();
        public float ReadSingle() => BitConverter.UInt32BitsToSingle(ReadUInt32());
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public int ReadInt32Packed() { uint u = (uint)ReadUInt64Packed(); return (int)(u >> 1) ^ -(int)(u & 1); }
        public ushort ReadUInt16Packed() => (ushort)ReadUInt64Packed();
        public uint ReadUInt32Packed() => (uint)ReadUInt64Packed();

        public ulong ReadUInt64Packed()
        {
            ulong h = ReadByte();
            if (h <= 240) return h;
            if (h <= 248) return 240 + ((h - 241) << 8) + ReadByte();
            if (h == 249) { ulong hi = ReadByte(); return 2288 + (hi << 8) + ReadByte(); }
            ulong v = 0;
            for (int i = 0; i < (int)h - 247; i++) v |= (ulong)ReadByte() << (i * 8);
            return v;
        }

        public string ReadStringPacked()
        {
            var chars = new char[ReadUInt32Packed()];
            for (int i = 0; i < chars.Length; i++) chars[i] = (char)ReadUInt32Packed();
            return new string(chars);
        }
    }
}

namespace MLAPI.Serialization.Pooled
{
    public sealed class PooledNetworkBuffer : NetworkBuffer
    {
        /// <summary>
        /// Get makes a new buffer on each call in this stub, whereas MLAPI hands one out from its
        /// buffer pool, so nothing here is pooled or reused.
        /// </summary>
        public static PooledNetworkBuffer Get() => new PooledNetworkBuffer();
    }

    public sealed class PooledNetworkWriter : NetworkWriter, IDisposable
    {
        PooledNetworkWriter(Stream stream) : base(stream) { }
        public static PooledNetworkWriter Get(Stream stream) => new PooledNetworkWriter(stream);
        /// <summary>
        /// Dispose does nothing in this stub, unlike MLAPI, where disposing a pooled writer puts it
        /// back into the writer pool.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class PooledNetworkReader : NetworkReader, IDisposable
    {
        PooledNetworkReader(Stream stream) : base(stream) { }
        public static PooledNetworkReader Get(Stream stream) => new PooledNetworkReader(stream);
        /// <summary>
        /// Dispose does nothing in this stub, unlike MLAPI, where disposing a pooled reader puts it
        /// back into the reader pool.
        /// </summary>
        public void Dispose() { }
    }
}
