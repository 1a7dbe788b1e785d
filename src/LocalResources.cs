/*
 * Defines plain record classes for game data tables (skins, errors, grades, boxes, drops, medals,
 * lottery, store, AI skins and others) and a static LocalResources class that holds one table of
 * each kind in public static fields. Its lookups read those fields directly, so each table must be
 * assigned before its helper is called. Grade lookups go through two tables: a grade number is
 * clamped into GradeMappingTable, and the mapping's GradeId then selects the GradeInfo row.
 * OverDayChecker separately polls the player's server day-change timestamp and refreshes the lobby
 * once that time has passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinInfo : IdBased
{
    public string Name; 
    public int AtlasId;
    public int[] SkinIndexArray;
    public int[] SkinCountArray;
    public int[] GlowIndexArray;
    public int[] GlowCountArray;
    public int HeadIndex;
    public int TailIndex;
    public int ShadowIndex;
    public string HeadSpritePath;
    public int ExchangeNum;
    public float PreviewOffset;
    public int IsCanShaw;
    public string UnlockCondition;
}



public class ErrorInfo : IdBased
{
    public string Error;
    public bool CanReLogin;
}

public class GradeMappingInfo : IdBased
{
    public int GradeId;
    public int Star;
    public int StarCount;
    public int[] LevelUpMedalId;
    public int[] LevelUpMedalCount;
}

public class GradeInfo : IdBased
{
    public string Name;
    public string Icon;
    public Color Color;
    public int BoxId;
    public int SkinId;
    public string BoxTips;
}
public class RandNameInfo
{
    public string Name;
}

public class SensitiveWordInfo
{
    public string Name;
}

public class ShareTipsInfo
{
    public string Tips;
}

public class RegionMapInfo
{
    public int Type;
    public string Id;
    public string Name;
}

public class BulletScreenInfo : IdBased
{
    public string Content;
    public string ContentOther;
}

public class GuideInfo : IdBased
{
    public string Name;
    public string FlagName;
    public string ExchangeCode;
    public string SceneName;
}

public class BoxInfo : IdBased
{
    public string Name;
    public string Desc;
    public string Icon;
    public float OpenCostDiamond;
    public float OpenCostTime;
    public string CoinsRange;
    public int EffectId;
    public int Mvp;
}

public class DropItem : IdBased
{
    public DropItemType Type;
    public string Name;
    public string Icon;
    public string Frame;
    public int TypeId;
    public string Tips;
    public string Title;
}

public class MedalInfo : IdBased
{
    public string Icon;
    public string Tips;
    public string Tips2;
}

public class LotteryItem
{
    /// <summary>
    /// Both names are built by concatenation with no separator, so ItemCount 5 and Icon "Coin" give
    /// "Title_5Coin" here and "Name_5Coin" for Name. Items that have the same count and the same
    /// icon share both keys.
    /// </summary>
    public string IconTitle
    {
        get
        {
            return "Title_"+ItemCount+Icon; 
        }
    }

    public string Name
    {
        get
        {
            return "Name_" + ItemCount + Icon; 
        }
    }
    public int ItemID;
    public int ItemCount;
    public string Icon;
    public int Entity;
}

public class StoreItem
{
    /// <summary>
    /// 商品ID， 如果已拥有，会显示高亮，找不到为是置灰
    /// </summary>
    public int id;

    /// <summary>
    ///  就是对CartoonAnimationSkin表的ID。
    /// </summary>
    public int skinID;

    /// <summary>
    /// 花费多少星讯，如果是0就表示不需要星讯， 1表示显示请求服务器。
    /// </summary>
    public int costCoin;

    /// <summary>
    /// 花费多少宝石，如果是0就表示不需要宝石。
    /// </summary>
    public int costDiamond;

    /// <summary>
    /// 如果Time奖励为0则代表永久, 如果真实时间小于时间戳，商品图标会显示置灰，并不允许兑换。
    /// </summary>
    public int startTimeStamp;
    public int endTimeStamp;

    /// <summary>
    /// 0,1,2，为表示 左中右， 分别放到三个位置
    /// </summary>
    public int pos;

    /// <summary>
    /// 时间显示将按正式的 秒数 来换算 如果是0则不显示, 也可能是一个天数 (半月 （15天）， 年（365天））
    /// </summary>
    public int expiredTime;

    /// <summary>
    /// 判断是道具兑换还是钻石兑换道具
    /// </summary>
    public string getType;

    /// <summary>
    /// 需要多少碎片兑换1个皮肤（肯定大于1）
    /// </summary>
    public int needPieces;

    /// <summary>
    /// 是否万能(1,0显示是否万能)
    /// </summary>
    public int canUseAll;

    /// <summary>
    /// 碎片兑换皮肤按照一定比例进行兑换，这边显示需要花费几个（给服务器发请求）
    /// </summary>
    public int givePieces;
}

public class AISkinInfo : IdBased
{
    public int[] SkinIDs;
}

public static class LocalResources
{
    public static bool Initialized;
    public static IdBasedList<SkinInfo> SkinTable;
    public static List<RandNameInfo> RandomNameTable;
    public static IdBasedList<ErrorInfo> ErrorTable;
    public static IdBasedList<GradeInfo> GradeTable;
    public static IdBasedList<GradeMappingInfo> GradeMappingTable;
    public static List<RegionMapInfo> RegionMap;
    public static IdBasedList<BulletScreenInfo> BulletScreenTable;
    public static List<SensitiveWordInfo> SensitiveWordTable;
    public static IdBasedList<GuideInfo> GuideTable;
    public static IdBasedList<BoxInfo> BoxTable;
    public static IdBasedList<DropItem> DropItemTable;
    public static IdBasedList<MedalInfo> MedalTable;
    public static List<LotteryItem> LotteryTable;
    //天天返利
    public static List<StoreItem> StoreTable;
    public static IdBasedList<AISkinInfo> AISkinTable;
    public static List<ShareTipsInfo> ShareTipsTable;

    /// <summary>
    /// Linear scan that returns the first row whose ItemID and ItemCount both match, or null when
    /// none does; the same ItemID with another count is a separate row.
    /// </summary>
    public static LotteryItem GetLotteryItem(int itemID, int itemCount)
    {
        for (int i = 0; i < LotteryTable.Count; i++)
        {
            if (LotteryTable[i].ItemID == itemID && LotteryTable[i].ItemCount == itemCount)
            {
                return LotteryTable[i];
            }
        }
        return null;
    }

    /// <summary>
    /// mapping is filled first by GetGradeMapping, and the returned GradeInfo comes from the
    /// mapping's GradeId, not from grade directly, so several grade numbers can share one
    /// GradeInfo.
    /// </summary>
    public static GradeInfo GetGradeInfo(int grade, out GradeMappingInfo mapping)
    {
        mapping = GetGradeMapping(grade);
        return GradeTable.Get(mapping.GradeId);
    }

    public static GradeMappingInfo GetGradeMapping(int grade)
    {
        // Out-of-range grades are pinned to the ends: with a last Id of 30, grade 45 becomes 29
        // and grade -3 becomes 0, so the lookup id never exceeds one below the last entry's Id.
        grade = Mathf.Clamp(grade, 0, GradeMappingTable.Last.Id - 1);
        return GradeMappingTable.Get(grade);
    }

    public static string RandomShareTips
    {
        get
        {
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Count-1; with an empty table Range(0, 0) returns 0 and the indexer then throws.
            int randomIndex = UnityEngine.Random.Range(0, ShareTipsTable.Count);
            return ShareTipsTable[randomIndex].Tips;
        }
    }
}

public class OverDayChecker : MonoBehaviour
{
    /// <summary>
    /// Set by Awake to the most recently awakened instance, with no duplicate check.
    /// </summary>
    public static OverDayChecker Inst;

    /// <summary>
    /// Seconds between checks, read only when StartTimer schedules, so a later change takes effect
    /// on the next StartTimer call.
    /// </summary>
    public float m_Interval = 5;

    private void Awake()
    {
        Inst = this;
    }

    void Start ()
    {
        StartTimer();
	}
	
	/// <summary>
	/// Invoked by name through InvokeRepeating, so renaming this method stops the checks. Once the
	/// current time passes serverOverDayTimeStamp, it refreshes the lobby and cancels every pending
	/// invoke of this name, so the refresh fires once per StartTimer; a null PlayerInfo just waits
	/// for the next tick.
	/// </summary>
	void CheckOverDay ()
    {
        var info = LocalPlayerDatabase.PlayerInfo;

        if(info != null && 
            UtcTimeStamp.Now > info.serverOverDayTimeStamp)
        {
            GameLobbyUI.Inst.RefreshOverDayInfo();

            CancelInvoke("CheckOverDay");
        }        
    }

    public void StartTimer()
    {        
        // The first check runs immediately (delay 0), then every m_Interval seconds; calling this
        // again while running adds a second schedule, though the single CancelInvoke in
        // CheckOverDay stops both.
        InvokeRepeating("CheckOverDay", 0f, m_Interval);
    }
}
