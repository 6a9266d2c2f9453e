using System;
using System.Text;

namespace DrasaLio.Library
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320), the 32 bit sibling of CRC16
    /// </summary>
    public static class CRC32
    {
        const uint poly = 0xEDB88320;
        static readonly uint[] table = new uint[256];
        static readonly uint initialValue = 0xFFFFFFFF;

        public static uint ComputeChecksum(byte[] bytes)
        {
            uint crc = initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                crc = (crc >> 8) ^ table[(crc ^ bytes[i]) & 0xff];
            }
            return ~crc;
        }

        public static uint ComputeChecksum(String value)
        {
            return (ComputeChecksum(new UTF8Encoding().GetBytes(value)));
        }

        static CRC32()
        {
            uint temp;
            for (uint i = 0; i < table.Length; ++i)
            {
                temp = i;
                for (int j = 0; j < 8; ++j)
                {
                    if ((temp & 1) != 0)
                    {
                        temp = (temp >> 1) ^ poly;
                    }
                    else
                    {
                        temp >>= 1;
                    }
                }
                table[i] = temp;
            }
        }
    }
}
