using UnityEngine;

/// <summary>
/// An animation that UITweenElement plays when its object is shown or hidden.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public abstract void OnActiveUI(UITweenElement te);
    public abstract void OnDeActiveUI(UITweenElement te);
    // snaps to the shown (true) or hidden (false) end state
    public abstract void CompleteUI(bool active);
    public abstract float Duration(bool active);
}
