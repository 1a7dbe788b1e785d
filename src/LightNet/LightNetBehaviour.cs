using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LightNet
{
    //消息监听器
    public class LightNetBehaviour : MonoBehaviour
    {
        //连上服务器
        public virtual void OnConnected()
        {
        }
        //接受到断线，可通过重连
        public virtual void OnDisconnected()
        {
        }

        //自动重连成功
        public virtual void OnReConnected()
        {
        }
        //服务器错误
        public virtual void OnSystemError(int code)
        {
        }
    }
}
