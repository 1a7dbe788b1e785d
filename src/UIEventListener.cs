/*
 * Overridable hooks, empty by default, that UILobbyElement calls on enter and exit.
 */
using UnityEngine;

[AddComponentMenu("")]
public class UIEventListener : MonoBehaviour
{
    public virtual void OnEnterUI()
    {
        
    }
    public virtual void OnExitUI()
    {
        
    }
}
