/*
 * Reports analytics through DCAgent and DCEvent from a single instance kept across scene loads.
 * Awake initializes the agent with DC_APPID and with the bundle identifier as the channel, sends
 * the network type, and logs the "Begin" loss step. LossStat sends each step name at most once per
 * instance, while ActiveStat sends on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatisticsReport : MonoBehaviour
{
    public static StatisticsReport Inst;
    public string DC_APPID = string.Empty;

    HashSet<string> LossStatList = new HashSet<string>();

    private void Awake()
    {
        if (Inst != null)
        {
            Destroy(gameObject);
            return;
        }

        Inst = this;

        DontDestroyOnLoad(gameObject);

        DCAgent.setReportMode(DCReportMode.DC_AUTO_EXCEPTION_REPORT);

        DCAgent.getInstance().initWithAppIdAndChannelId(DC_APPID, Application.bundleIdentifier);

        ReportNetworkType();

        LossStat("Begin");
    }

    void ReportNetworkType()
    {
        var type = Application.internetReachability;

        // Only these two reachability values send an event. With no connection nothing is
        // reported, and carrier data is always labelled "4G".
        if (type == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            DCEvent.onEvent("NetworkType", "Wifi");
        }

        if (type == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            DCEvent.onEvent("NetworkType", "4G");
        }
    }

    /// <summary>
    /// 旧用户流失
    /// </summary>
    /// <param name="step"></param>
    public void LossStat(string step)
    {
        // The set lives in memory for this instance only, so a step can be sent again after a
        // restart.
        if (!LossStatList.Contains(step))
        {
            LossStatList.Add(step);

            DCEvent.onEvent("LossStat_" + step);
        }
    }

    /// <summary>
    /// 新用户流失
    /// </summary>
    /// <param name="step"></param>
    public void ActiveStat(string step)
    {
        DCEvent.onEvent("ActiveStat", step);
    }
}
