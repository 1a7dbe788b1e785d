/*
 * Reports crash directories found on disk as events and, when there are none, sends a one-time
 * no-crash event once enough online time has built up. TryReportMonoCrash lists the directories
 * beside the data folder whose names parse as timestamps. It keeps those after a fixed cutoff and
 * after the last crash stored in PlayerPrefs, then reports each one. TryReportNonCrashInfos
 * depends on AddOnLineTime having been called beforehand to accumulate seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
/// <summary>
/// 主要是用来处理Mono抛出异常的日志上报
/// </summary>
public partial class MonoCrashLogger
{
    public MonoCrashLogger()
    {
    }
    /// <summary>
    /// PlayerPrefs keys: the newest reported crash directory name, the accumulated online seconds,
    /// and a flag set to 1 after the no-crash event is sent.
    /// </summary>
    private static string MonoCrashKey = "MonoCrashKey";
    private static string MonoOnlineTimeKey = "MonoOnlineTimeKey";
    private static string MonoNonCrashKey = "MonoNonCrashKey";

    private static string DeviceInfo
    {
        get
        {
            return SystemInfo.deviceModel + "_" + SystemInfo.operatingSystem + "_" + SystemInfo.systemMemorySize + "M_" + SystemInfo.processorType;
        }
    }

    private static string ProcessInfo
    {
        get
        {
            return FunctionToDll.GetAllProcesses();
        }
    }

    private static List<string> CrashLogNames
    {
        get
        {
            List<string> list = new List<string>();
            // An error while listing is swallowed, leaving an empty or partial list, which callers
            // treat as fewer or no crashes.
            try
            {
                string path = Application.dataPath + "/../";
                string[] directories = Directory.GetDirectories(path);
                foreach (string text in directories)
                {
                    string name = new DirectoryInfo(text).Name;
                    if (IsCrashName(name))
                    {
                        list.Add(name);
                    }
                }
            }
            catch
            {
            }
            return list;
        }
    }

    private static bool IsCrashName(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        DateTime dateTime;
        return TryParseDateTime(str, out dateTime, "yyyy-M-d_HHmmss");
    }

    public static void TryReportMonoCrash(string roleID = "")
    {
        List<string> crashLogNames = CrashLogNames;
        if (crashLogNames == null || crashLogNames.Count == 0)
        {
            TryReportNonCrashInfos(roleID);
            return;
        }
        DateTime t = new DateTime(2016, 10, 17);
        DateTime dateTime;
        bool lastCrashTime = TryGetLastCrashTime(out dateTime);
        DateTime t2 = new DateTime(1970, 1, 1);
        for (int i = 0; i < crashLogNames.Count; i++)
        {
            DateTime dateTime2;
            // Skips names that don't parse, that are older than the cutoff, or that aren't
            // strictly newer than the stored crash, so a crash is reported only once.
            if (!TryParseDateTime(crashLogNames[i], out dateTime2, "yyyy-M-d_HHmmss") || dateTime2.CompareTo(t) < 0 || (lastCrashTime && dateTime2.CompareTo(dateTime) <= 0))
            {
                continue;
            }
            // Stores the newest reported name whatever the directory order, so the next run skips
            // everything up to it.
            if (t2.CompareTo(dateTime2) < 0)
            {
                t2 = dateTime2;
                PlayerPrefs.SetString(MonoCrashKey, crashLogNames[i]);
            }
            string content = crashLogNames[i] + "|" + DeviceInfo + "|roleID=" + roleID;
            string content2 = ProcessInfo;
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.MONO_CRASH, content, content2);
        }
    }

    public static void AddOnLineTime(int secs)
    {
        int @int = PlayerPrefs.GetInt(MonoOnlineTimeKey, 0);
        // Saturating add: with the stored value at int.MaxValue minus 10 and secs 50, only 10 is
        // added, so the total stops at int.MaxValue.
        PlayerPrefs.SetInt(MonoOnlineTimeKey, Mathf.Min(int.MaxValue - @int, secs) + @int);
    }

    private static void TryReportNonCrashInfos(string roleID = "")
    {
        int @int = PlayerPrefs.GetInt(MonoNonCrashKey, 0);
        if (@int == 1)
        {
            return;
        }
        int int2 = PlayerPrefs.GetInt(MonoOnlineTimeKey, 0);
        int num = LocalPlayerDatabase.Settings.noCrashReportSecsLimit;
        // A limit of 0 is treated as unset and becomes 172800 seconds, which is 48 hours.
        num = ((num == 0) ? 172800 : num);
        Debug.Log("onlineSecs " + int2);
        if (int2 > num)
        {
            string content = "NonCrash|" + DeviceInfo + "|roleID=" + roleID;
            string content2 = ProcessInfo;
            LocalPlayerDatabase.ReportEvent(GameMessages.Event.NON_MONO_CRASH, content, content2);
            PlayerPrefs.SetInt(MonoNonCrashKey, 1);
        }
    }

    private static bool TryGetLastCrashTime(out DateTime dateTime)
    {
        bool result = false;
        DateTime dateTime2 = new DateTime(1970, 1, 1);
        string @string = PlayerPrefs.GetString(MonoCrashKey, string.Empty);
        if (string.IsNullOrEmpty(@string))
        {
            dateTime = dateTime2;
            return result;
        }
        // Splits the value on '|' and keeps the latest parseable timestamp; returns false with the
        // Unix epoch when nothing parses.
        string[] array = @string.Split('|');
        for (int i = 0; i < array.Length; i++)
        {
            DateTime dateTime3;
            if (TryParseDateTime(array[i], out dateTime3, "yyyy-M-d_HHmmss"))
            {
                if (!result)
                {
                    result = true;
                    dateTime2 = dateTime3;
                }
                else if (dateTime2.CompareTo(dateTime3) < 0)
                {
                    dateTime2 = dateTime3;
                }
            }
        }
        dateTime = dateTime2;
        return result;
    }
}
