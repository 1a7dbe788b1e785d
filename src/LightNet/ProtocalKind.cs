namespace LightNet
{
    /// <summary>
    /// 协议类型
    /// </summary>
    public enum ProtocalKind
    {
        /// <summary>
        /// Explicit values 0x2870 and 0x2871 are used instead of 0 and 1; do not renumber.
        /// </summary>
        Json = 0x2870,         // Json协议类型
        Binary = 0x2871,       // 二进制协议类型
    }
}
