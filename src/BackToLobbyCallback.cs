/*
 * Sends the game back to the lobby, unless a parent CanvasGroup exists and is at most half visible
 * (alpha 0.5 or less).
 */
using UnityEngine;

public class BackToLobbyCallback : MonoBehaviour {

    public void BackToLobby()
    {
        CanvasGroup parentCG = this.GetComponentInParent<CanvasGroup>();
        if (parentCG != null)
        {
            if (parentCG.alpha > 0.5f)
            {
                InGameScene.Inst.BackToLobby();
            }
        }
        else
        {
            InGameScene.Inst.BackToLobby();
        }
    }

}
