/*
 * Spawns a copy of the prefab at the mouse's world position and plays the click sound once.
 */
using UnityEngine;

public class CreateObjectOnMouse : MonoBehaviour
{
    public GameObject ob;
    public AudioItem m_ClickSound;

    public void CreateFx()
    {
        Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Instantiate(ob, wp, Quaternion.identity);
        SoundManager.PlayOnce(m_ClickSound);
    }
}
