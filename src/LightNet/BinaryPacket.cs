namespace LightNet
{
    // <summary>
    // 发送二进制网络消息时使用的二进制数据结构体
    // </summary>
    public struct BinaryPacket
    {
        /// <summary>
        /// Length is kept apart from data, so it can differ from data.Length; set both together.
        /// </summary>
        public ushort protocalID;          // 协议号
        public byte[] data;                // 字节流
        public int Length;                 // 数据长度
    }
}
