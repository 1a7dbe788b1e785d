/*
 * Declares numeric client error codes for message handling failures, starting at 1000.
 */
namespace LightNet
{
    // 客户端通用报错码
    public enum LightNetError
    {
        MSG_UNKNOWN             = 1000,   // 未知消息

        MSG_DESERIAL_FAILED     = 1001,   // 消息体反序列化失败
    }
}
