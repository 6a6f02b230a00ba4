/*
 * Packet record types for the Bluetooth link and the exception used to report corrupt input.
 * BTPacketData holds the decoded header fields and payload and formats itself for diagnostics: as
 * text when every byte is printable or a line break, and as a hex dump otherwise.
 * BTDefectPacketData marks a packet whose data may be damaged, and the exception can carry one
 * such packet to the receiver.
 */
using System;
using System.Text;
namespace Torvavel.MCUConnect.Bluetooth
{
    public class BTPacketData
    {
        public BTPacketType Type;
        public ushort ServerPort;
        public byte UniqueID;
        public byte ConnectionID;
        public byte[] Data;
        /// <summary>
        /// Writes 32 hex bytes per tab-indented line. A line with at least one printable byte gets
        /// "-&gt;" and its characters, with dots for the other bytes. A short last line is padded
        /// three spaces per missing byte; for example, 40 bytes give a full line and then 8 bytes
        /// plus 24 pads.
        /// </summary>
        public string DataToStringAsBinary()
        {
            var text = new StringBuilder();
            var lineAsText = new StringBuilder();
            bool referenceToTherest = false;
            text.Append(string.Format("To Port {0}:\n\t", ServerPort));
            for (int dataSet = 0; dataSet < Data.Length; dataSet++)
            {
                if (dataSet > 0)
                {
                    if (dataSet % 32 == 0)
                    {
                        if (referenceToTherest)
                        {
                            text.Append(string.Format("->{0}", lineAsText));
                            referenceToTherest = false;
                        }
                        lineAsText.Clear();
                        text.Append("\n\t");
                    }
                    else
                        text.Append(" ");
                }
                text.AppendFormat("{0}", Data[dataSet].ToString("X2"));
                var character = GetCharacter(dataSet);
                referenceToTherest |= (character != null);
                lineAsText.Append(character != null ? character : ".");
            }
            if (referenceToTherest)
            {
                if (Data.Length % 32 != 0)
                    for (int i = 0; i < (32 - Data.Length % 32); i++)
                        text.Append("   ");
                text.Append(string.Format("->{0}", lineAsText));
            }
            return text.ToString();
        }
        /// <summary>
        /// Only bytes 32 to 126 map to a character, and UTF-8 decodes a single byte in that range
        /// as ASCII.
        /// </summary>
        private string GetCharacter(int i)
        {
            if(Data[i] <= 31 || Data[i] >= 127)
                return null;
            try {
                return Encoding.UTF8.GetString(Data, i, 1);
            }catch(Exception){
                return null;
            };
        }
        /// <summary>
        /// Any byte below 32 other than LF and CR, or any byte of 127 or above, switches to the hex
        /// dump, so multibyte UTF-8 text is shown as hex as well; lines after the first are
        /// tab-indented under the header.
        /// </summary>
        public string DataToString()
        {
            foreach(byte character in Data) {
                if ((character <= 31 && character != 0x0A /*NL*/ && character != 0x0D /*CR*/) || character >= 127)
                    return DataToStringAsBinary();
            }
            try {
                var resultOfByWord =  Encoding.UTF8.GetString(Data).Replace("\n", "\n\t");
                return string.Format("To Port {0}:\n\t{1}", ServerPort, resultOfByWord);
            }catch(Exception){
                return DataToStringAsBinary();
            };
        }
    }
    public class BTDefectPacketData : BTPacketData
    {
    }
    internal class BTPacketConverterGotCorruptData : Exception
    {
        public readonly BTDefectPacketData DefectPacket;
        public BTPacketConverterGotCorruptData(string message) : base(message)
        {
            DefectPacket = null;
        }
        public BTPacketConverterGotCorruptData(string message, BTDefectPacketData defectPacket) : base(message)
        {
            DefectPacket = defectPacket;
        }
    }
}
