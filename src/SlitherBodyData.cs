/*
 * Holds one snake's body points as received from the network. A full compressed snapshot is
 * decoded into unscaled points, and factor messages then shift those points toward each new head
 * position. After either update, the points are divided by 256 into the float copy that BaseInfo
 * returns. Both point lists are reused across syncs, so a list taken from BaseInfo changes in
 * place. Logging to a file happens only when m_bShowLog is set.
 */
using UnityEngine;
using GameMessages;
using System;
using System.Collections.Generic;
using System.IO;

public class StructBodyBaseInfo
{
    public uint id;
    public List<Vector2> points;
};
public class SlitherBodyData
{
    private const int m_scale = 256;
    private StructBodyBaseInfo m_BaseInfo;
    private StructBodyBaseInfo m_BaseInfoFloat;

    bool m_bShowLog = false;

    public SlitherBodyData()
    {
        m_BaseInfo = new StructBodyBaseInfo();
        m_BaseInfo.points = new List<Vector2>();
        m_BaseInfoFloat = new StructBodyBaseInfo();
        m_BaseInfoFloat.points = new List<Vector2>();
    }

	/// <summary>
	/// Divides each coordinate by 256, the same as m_scale; for example, (512, −128) becomes (2,
	/// −0.5).
	/// </summary>
	void Short2Float( StructBodyBaseInfo shortInfo, ref StructBodyBaseInfo floatInfo )
	{
		floatInfo.id = shortInfo.id;
		floatInfo.points.Clear();
		for( int i = 0;i < shortInfo.points.Count;i++ ) 
		{
			Vector2 val = new Vector2(shortInfo.points[i].x / 256.0f, shortInfo.points[i].y / 256.0f);
			floatInfo.points.Add(val);
		}
	}

	/// <summary>
	/// Replaces all points from the snapshot, then refreshes the float copy.
	/// </summary>
	public void Sync(GameMessages.SlitherBodyBaseInfoCompressed compressedInfo)
	{
		if (m_bShowLog) 
		{
			if (m_BaseInfo != null && LocalPlayerDatabase.IsNpc(compressedInfo.id)) 
			{
				ShowFlowStat(m_BaseInfoFloat.points, ID.ToString() + " old:");
			}
		}

		m_BaseInfo.id = compressedInfo.id;
		m_BaseInfo.points.Clear ();
		Decode (compressedInfo, ref m_BaseInfo);
		Short2Float (m_BaseInfo, ref m_BaseInfoFloat);

		if (m_bShowLog) 
		{
			if (LocalPlayerDatabase.IsNpc(m_BaseInfo.id)) 
			{
				ShowFlowStat(m_BaseInfoFloat.points, ID.ToString() + " new:");
			}
		}
	}

	public void Sync(GameMessages.SlitherBodyFactorsInfo info)
	{
		Move (info);
		Short2Float (m_BaseInfo, ref m_BaseInfoFloat);
	}

	public StructBodyBaseInfo BaseInfo
	{
		get { return m_BaseInfoFloat; }
	}

	/// <summary>
	/// Does nothing before a snapshot has given points. Each head entry is one step, and the first
	/// step is skipped if its head equals the current first point. In each step, points from tail
	/// to head move a frameStep fraction toward their predecessor, but only when the squared gap
	/// exceeds 6.5536; moved points are then floored. The point count grows by at most one per step
	/// by duplicating the tail, and shrinks straight to a positive count.
	/// </summary>
	void Move(GameMessages.SlitherBodyFactorsInfo info)
	{
		if (m_BaseInfo == null || info.heads.Length == 0 || m_BaseInfo.points.Count == 0) 
		{
			return ;
		}
		float fstep = GameRuntimeMP.SceneInitialize.frameStep;
		for (int i = 0; i < info.heads.Length; ++i) 
		{
			List<Vector2> points = m_BaseInfo.points;
			if (i == 0) 
			{
				if (info.heads [0] == points [0]) 
				{
					continue;
				}
			}
			for (int j = points.Count - 1; j > 0; --j) 
			{
				Vector2 from = points [j];
				Vector2 to = points [j - 1];
				Vector2 direct = to - from;
				//限速只为避免共用墙传送动画太不流畅
				if (direct.sqrMagnitude > 6.5536f) 
				{
					points [j] = from + direct * fstep;
					points[j] = FormatVector2(points[j]);
				}
			}
			points [0] = info.heads [i];
			if(info.pointsCounts.Length > i)
			{
				if (info.pointsCounts[i] > points.Count)
				{
					points.Add(points[points.Count - 1]);
				}else if(info.pointsCounts[i] < points.Count && info.pointsCounts[i] > 0)
				{
					points.RemoveRange((int)info.pointsCounts[i], points.Count - (int)info.pointsCounts[i]);
				}

				if (m_bShowLog) 
				{
					if (LocalPlayerDatabase.IsNpc(info.id)) 
					{
						Short2Float(m_BaseInfo, ref m_BaseInfoFloat);
						ShowFlowStat(m_BaseInfoFloat.points, ID.ToString() + " " +info.pointsCounts[i] + " calf:",false);
						ShowFlowStat(m_BaseInfo.points, ID.ToString() + " " +info.pointsCounts[i] + " cali:",false);
					}
				}
			}
		}
	}

	public uint ID 
	{
		get{ return m_BaseInfo.id ;}	
	}

	Vector2 FormatVector2( Vector2 point)
	{
		Vector2 result = new Vector2 ();
		result.x = FormatFloat (point.x);
		result.y = FormatFloat (point.y);
		return result;
	}

	/// <summary>
	/// Floors toward negative infinity, so −1.5 becomes −2.
	/// </summary>
	float FormatFloat(float value)
	{
		return Mathf.Floor (value);
	}

	/// <summary>
	/// Appends one line of points to a log file. With printDiff set, it also writes the second
	/// differences of consecutive points, scaled by 256.
	/// </summary>
	void ShowFlowStat( IList<Vector2> points, string titleStr, bool printDiff = false)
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

		if (printDiff) 
		{
			points_str = titleStr + " diff:";

			Vector2[] diffpoints = new Vector2[points.Count - 1];
			for( int i = 0;i < points.Count - 1;i++ ) 
			{
				diffpoints [i] = (points [i + 1] - points [i]) * m_scale;
			}
			for( int i = 0;i < diffpoints.Length - 1;i++ ) 
			{
				points_str = points_str + " (" + (diffpoints[i+1].x - diffpoints[i].x).ToString() + "," + (diffpoints[i+1].y - diffpoints[i].y).ToString() +")" ;
			}
			sw.WriteLine(points_str);
		}

		sw.WriteLine("    ");
		//关闭数据流
		sw.Close();
		//销毁流
		sw.Dispose();
	}

	/// <summary>
	/// The head comes first and head + headLen second. Each entry is a delta added to a running
	/// link vector, and each new point is the previous point plus that vector. When an entry's x is
	/// 127, the next two entries combine through Decode into one delta and the loop skips past
	/// them; for example, (127,0), (1,3), (0,5) gives (130,5). Running values are written back into
	/// the message array at ptCurrent, which never exceeds i. For example, head (0,0), headLen
	/// (10,0) and deltas (1,0), (1,0) give points (0,0), (10,0), (21,0), (33,0).
	/// </summary>
	void Decode(GameMessages.SlitherBodyBaseInfoCompressed compressedInfo, ref StructBodyBaseInfo info)
	{
		info.id = compressedInfo.id;
		info.points.Clear ();

		info.points.Add(compressedInfo.head);
		int ptCurrent = 0;
		Vector2 curLen = compressedInfo.headLen;
		for (int i = 0; i < compressedInfo.points.Length; i++) 
		{
			if (compressedInfo.points [i].x == 127.0f) 
			{
				if (i + 2 >= compressedInfo.points.Length) 
				{
					break;
				}
				compressedInfo.points [i + 2].y = Decode (compressedInfo.points [i + 2]);
				compressedInfo.points [i + 2].x = Decode (compressedInfo.points [i + 1]);
				i += 2;
			}

			if (ptCurrent == 0) 
			{
				compressedInfo.points [ptCurrent] = curLen + compressedInfo.points [i];
				info.points.Add (info.points [0] + curLen);
			} 
			else 
			{
				// points represent the body link length. 
				// It should always be positive.
				compressedInfo.points [ptCurrent] = compressedInfo.points [ptCurrent - 1] + compressedInfo.points [i];
			}
			info.points.Add (info.points [ptCurrent + 1] + compressedInfo.points [ptCurrent]);
				
			++ptCurrent;
		}
	}

	/// <summary>
	/// Combines a pair as x × 127 + y; for example, (1,3) gives 130.
	/// </summary>
	float Decode(Vector2 value)
	{
		return value.x * 127.0f + value.y;
	}
}
