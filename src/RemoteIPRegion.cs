using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the region of an IP into the Text beside it once RemoteIPRegionManager has it.
/// </summary>
public class RemoteIPRegion : MonoBehaviour
{
    private string m_IP;

    public void SetRegion(string ip)
    {
        m_IP = ip;
        RemoteIPRegionManager.Inst.Acquire(ip, region =>
        {
            // A destroyed row or a newer IP drops the answer.
            if (this == null || m_IP != ip)
                return;
            // Trimmed the way LocalPlayerDatabase trims the local area.
            GetComponent<Text>().text = region.Replace(Localization.Province, string.Empty).Replace(Localization.City, string.Empty);
        });
    }
}
