using System;
using System.Text;

namespace DrasaLio.Library
{
    /// <summary>
    /// https://stackoverflow.com/questions/38971453/how-to-calculate-crc16-in-c-sharp
    /// </summary>
    public static class CRC16
    {
        const ushort poly = 0x1021;
        static readonly ushort[] table = new ushort[256];
        static readonly ushort initialValue = 0xFFFF;

        public static ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                crc = (ushort)((crc << 8) ^ table[(crc >> 8) ^ (0xff & bytes[i])]);
            }
            return crc;
        }

        public static ushort ComputeChecksum(String value)
        {
            return (ComputeChecksum(new UTF8Encoding().GetBytes(value)));
        }

        public static byte[] ComputeChecksumBytes(byte[] bytes)
        {
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }

        static CRC16()
        {
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
    }
}
