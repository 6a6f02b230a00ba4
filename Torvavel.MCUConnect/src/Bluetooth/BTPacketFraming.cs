/*
 * Frames data for the Bluetooth link. A packet is a 7-byte header (type, server port as a
 * little-endian word, unique ID, connection ID, data length as a little-endian word) followed by
 * its data; received bytes are collected until whole packets stand in the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.MCUConnect.Bluetooth
{
    /// <summary>
    /// Builds outgoing packets and reassembles incoming ones. The buffer holds received bytes that
    /// do not yet form a whole packet. Every access to it is under a lock on the buffer, so
    /// receiving, peeking and resetting from different threads do not interleave.
    /// </summary>
    internal class BTPacketConverter
    {
        public const int HeaderLength = 7;
        public const int InitialMaxDataLength = 512;
        public const int MaxDataLengthMinimum = 16;

        private readonly List<byte> buffer = new List<byte>();

        /// <summary>
        /// Caps the data bytes per packet when BuildPacktes splits a payload. It starts at 512.
        /// </summary>
        public int MaxDataLength { get; set; } = InitialMaxDataLength;

        /// <summary>
        /// For example, 512 data bytes take 519 bytes on the wire.
        /// </summary>
        public static int PacketLengthForDataLength(int dataLength) => dataLength + HeaderLength;

        /// <summary>
        /// For example, 0x1234 gives { 0x34, 0x12 }, the low byte first as the header expects.
        /// </summary>
        public static byte[] getBytesLittleEndian(ushort value) => new[] { (byte)(value & 0xFF), (byte)(value >> 8) };

        /// <summary>
        /// This is the inverse of getBytesLittleEndian: low 0x34 and high 0x12 give 0x1234.
        /// </summary>
        public static ushort GetWord(byte low, byte high) => (ushort)(low | (high << 8));

        /// <summary>
        /// Drops any partly received packet, so the next byte that arrives is read as the start of
        /// a header.
        /// </summary>
        public void ResetState()
        {
            lock (buffer)
                buffer.Clear();
        }

        public BTPacketData[] BuildPacktes(byte[] data, BTPacketType packetType, ushort serverPort, byte uniqueID, byte connectionID)
        {
            var packets = new List<BTPacketData>();
            // The packets.Count == 0 term makes empty data still yield one packet with empty Data.
            // For example, 1000 bytes with MaxDataLength 512 give chunks of 512 and 488, all with
            // the same header fields.
            for (int offset = 0; offset < data.Length || packets.Count == 0; offset += MaxDataLength)
            {
                var chunk = data.Skip(offset).Take(MaxDataLength).ToArray();
                packets.Add(new BTPacketData { Type = packetType, ServerPort = serverPort, UniqueID = uniqueID, ConnectionID = connectionID, Data = chunk });
            }
            return packets.ToArray();
        }

        public byte[] ConvertPacketsToBytes(BTPacketData[] packets)
        {
            var bytes = new List<byte>();
            foreach (var packet in packets)
            {
                bytes.Add((byte)packet.Type);
                bytes.AddRange(getBytesLittleEndian(packet.ServerPort));
                bytes.Add(packet.UniqueID);
                bytes.Add(packet.ConnectionID);
                // The length is written low byte first at header offsets 5 and 6, where
                // ConvertBytesToData and PeekIncompletePacketData read it back.
                bytes.AddRange(getBytesLittleEndian((ushort)packet.Data.Length));
                bytes.AddRange(packet.Data);
            }
            return bytes.ToArray();
        }

        public BTPacketData[] ConvertBytesToData(byte[] receivedBytes)
        {
            lock (buffer)
            {
                // New bytes are appended to whatever is left from earlier calls. Each whole packet
                // is then taken off the front, and an incomplete rest stays buffered for the next
                // call.
                buffer.AddRange(receivedBytes);
                var packets = new List<BTPacketData>();
                while (buffer.Count >= HeaderLength)
                {
                    // A first byte that is no BTPacketType means the packet boundaries are lost.
                    // The partial packet is captured for the exception before the buffer is
                    // cleared, so that later bytes start fresh.
                    if (!Enum.IsDefined(typeof(BTPacketType), buffer[0]))
                    {
                        var defect = PeekIncompletePacketData();
                        buffer.Clear();
                        throw new BTPacketConverterGotCorruptData("unknown packet type", defect);
                    }
                    int length = GetWord(buffer[5], buffer[6]);
                    // For example, if the header announces 10 data bytes and 12 bytes are
                    // buffered, 12 < 17, so the loop waits for more bytes.
                    if (buffer.Count < HeaderLength + length)
                        break;
                    packets.Add(Decode<BTPacketData>(length));
                    // The bytes are removed only after Decode, because Decode reads from the front
                    // of the buffer.
                    buffer.RemoveRange(0, HeaderLength + length);
                }
                return packets.ToArray();
            }
        }

        /// <summary>
        /// The packet that is still being received, with the data that has arrived so far; null
        /// while not even its header is complete.
        /// </summary>
        public BTDefectPacketData PeekIncompletePacketData()
        {
            // The data is capped at what has arrived. A header announcing 100 bytes with 40 data
            // bytes present gives a 40-byte Data. ConvertBytesToData calls this while already
            // holding the lock, which C#'s lock allows on the same thread.
            lock (buffer)
                return buffer.Count < HeaderLength ? null : Decode<BTDefectPacketData>(Math.Min(GetWord(buffer[5], buffer[6]), buffer.Count - HeaderLength));
        }

        /// <summary>
        /// Reads the header fields and the first length data bytes from the front of the buffer.
        /// Both callers hold the buffer lock.
        /// </summary>
        private T Decode<T>(int length) where T : BTPacketData, new()
        {
            return new T
            {
                Type = (BTPacketType)buffer[0],
                ServerPort = GetWord(buffer[1], buffer[2]),
                UniqueID = buffer[3],
                ConnectionID = buffer[4],
                Data = buffer.Skip(HeaderLength).Take(length).ToArray()
            };
        }
    }
}
