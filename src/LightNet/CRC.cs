namespace LightNet
{
    public static class CRC
    {
        static readonly uint[] table = CreateTable();

        static uint[] CreateTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                t[i] = c;
            }
            return t;
        }

        // Standard CRC-32 (zlib's: poly 0xEDB88320, init and final xor 0xFFFFFFFF) of data[0..length); when mixIndex is true the result is xored with index.
        public static uint crc32(byte[] data, int length, bool mixIndex, byte index)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = 0; i < length; i++)
            {
                crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            crc ^= 0xFFFFFFFF;
            return mixIndex ? crc ^ index : crc;
        }
    }
}
