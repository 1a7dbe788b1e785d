namespace LightNet
{
    // 实时消息基类
    public abstract class CmdOrRpc
    {
    }

    // 有UDP连接时走UDP发送的消息
    public abstract class UdpCmdOrRpc : CmdOrRpc
    {
    }
}
