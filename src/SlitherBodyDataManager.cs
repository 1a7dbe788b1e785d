/*
 * Keeps the SlitherBodyData for every known snake, looked up by ID with a linear scan. A base sync
 * creates entries for new IDs, decodes each snapshot and returns the touched entries in message
 * order. A factors sync updates only IDs already present, since movement is applied to existing
 * points. Both handlers clear the caller's output list first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameMessages;
using System.Collections;
using System.IO;

public class SlitherBodyDataManager
{
    private List<SlitherBodyData> allSlithers = new List<SlitherBodyData>();

    public SlitherBodyDataManager()
    {

    }

    public void DestroyAllSlithers()
    {
        allSlithers.Clear();
    }

    /// <summary>
    /// Returns the first entry with a matching ID, or null when there is none.
    /// </summary>
    public SlitherBodyData FindSlitherBodyData(uint id)
    {
        for (int i = 0; i < allSlithers.Count; i++ )
        {
            if (allSlithers[i].ID == id)
            {
                return allSlithers[i];
            }
        }

        return null;
    }

    bool ContainesSlitherID(SlitherBodyFactorsInfo[] data, uint id)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            if (data[i].id == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes every entry whose ID is absent from the message. The index advances only when an
    /// entry is kept, so the entry that shifts into a removed slot is still checked.
    /// </summary>
    void RemoveSlitherBodyDatas(RpcSlitherBodyFactorsSync msg)
    {
        int i = 0;
        while (i < allSlithers.Count)
        {
            uint id = allSlithers[i].ID;
            if (!ContainesSlitherID(msg.slithers, id))
            {
                allSlithers.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Every snake in the message ends up in the output list, creating a new entry when its ID is
    /// unknown.
    /// </summary>
    public void OnSlitherBodyBaseSync(GameMessages.RpcSlitherBodyBaseSync msg, List<SlitherBodyData> slitherBodyDatas )
    {
		slitherBodyDatas.Clear();
        for (int i = 0; i < msg.slithers.Length; ++i)
        {
            SlitherBodyBaseInfoCompressed info = msg.slithers[i];
            SlitherBodyData sbd = FindSlitherBodyData(info.id);
            if (sbd == null)
            {
                sbd = new SlitherBodyData();
                allSlithers.Add(sbd);
            }

            if (sbd != null)
            {
                sbd.Sync(info);
                slitherBodyDatas.Add(sbd);
            }
        }
    }

    /// <summary>
    /// Snakes with no earlier base snapshot are skipped and left out of the output list.
    /// </summary>
    public void OnSlitherBodyFactorsSync(GameMessages.RpcSlitherBodyFactorsSync msg, List<SlitherBodyData> slitherBodyDatas)
    {
         slitherBodyDatas.Clear();
        for (int i = 0; i < msg.slithers.Length; ++i)
        {
            SlitherBodyFactorsInfo info = msg.slithers[i];
            if (!LocalPlayerDatabase.IsNpc(info.id))
            {
            }
            SlitherBodyData sbd = FindSlitherBodyData(info.id);
            if (sbd != null)
            {
                sbd.Sync(info);
                slitherBodyDatas.Add(sbd);
            }
        }
    }

    /// <summary>
    /// Appends one line listing the given points to a log file.
    /// </summary>
    void ShowFlowStat(IList<Vector2> points, string titleStr)
    {
        FileInfo t = new FileInfo("D://sheshe_points.log");
        StreamWriter sw;
        if (!t.Exists)
        {
            //判断文件是否存在，不存在创建文件
            sw = t.CreateText();
        }
        else
        {
            //存在则直接追加内容
            sw = t.AppendText();
        }

        
		string points_str = titleStr + ":";
        for (int i = 0; i < points.Count; ++i) 
        {
			points_str = points_str + " (" + points[i].x.ToString() + "," + points[i].y.ToString() +")" ;
		}

		sw.WriteLine(points_str);

		//关闭数据流
		sw.Close();
		//销毁流
		sw.Dispose();
	}
};
