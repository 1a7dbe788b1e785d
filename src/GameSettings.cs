/*
 * Keeps one persistent settings component that holds the CSV text assets set in the Inspector, the
 * texture atlas layout and the player's preference flags. Awake keeps the first instance as Inst
 * and destroys any later duplicate. It then fixes the thread culture, loads localization, builds
 * the skin and glow atlas layouts and restores preferences from PlayerPrefs. ReLoadLocalResources
 * parses the other tables into LocalResources, and ValidateName relies on the sensitive word table
 * filled there. SavePlayerSettings writes each flag and fires a change callback only for keys
 * whose stored value differs.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    //皮肤贴图信息描述
    private class TexInfo
    {
        /// <summary>
        /// Precomputes the atlas layout. Example: texSize 2048, unitSize 128 and padding 2 give
        /// 2048/130 = 15 cells per row, a UV scale of 128/2048 = 0.0625 and a padding of 2/2048 ≈
        /// 0.00098. texSize must be nonzero, since TransformUV takes SkinColumn as a divisor.
        /// </summary>
        public TexInfo(int texSize, int unitSize, int padding)
        {
            // The operands are ints, so the division already truncates before FloorToInt runs.
            SkinColumn = Mathf.FloorToInt(texSize / (unitSize + padding));
            SkinUVScale = new Vector2((float)unitSize / (float)texSize, (float)unitSize / (float)texSize);
            Padding = new Vector2((float)padding / (float)texSize, (float)padding / (float)texSize);
        }

        public int SkinColumn;
        public Vector2 SkinUVScale;
        public Vector2 Padding;
    }

    /// <summary>
    /// The enum value indexes m_TexInfo: Skin is 0 and Glow is 1, which matches the order Awake
    /// fills the array in.
    /// </summary>
    public enum TexType
    {
        Skin,
        Glow
    }

    //皮肤相关控制表
    public DynamicTextAsset m_SkinTable;
    //随机名字表
    public DynamicTextAsset m_RandomNameTable;
    //错误信息映射表
    public DynamicTextAsset m_ErrorTable;
    //英雄等级数据表
    public DynamicTextAsset m_GradeTable;
    //英雄等级对应表
    public DynamicTextAsset m_GradeMappingTable;
    //本地化文字表
    public DynamicTextAsset m_LocalizationTable;
    //地区映射表
    public DynamicTextAsset m_RegionMap;
    //弹幕数据表
    public DynamicTextAsset m_BulletScreenTable;
    //屏蔽字词库
    public DynamicTextAsset m_SensitiveWords;
    //新手引导数据表
    public DynamicTextAsset m_GuideTable;
    //职业1宝箱数据表
    public DynamicTextAsset m_BoxTable;
    //掉落物品数据表
    public DynamicTextAsset m_DropItemTable;
    //徽章数据表
    public DynamicTextAsset m_MedalTable;
    //抽奖数据表
    public DynamicTextAsset m_LotteryTable;
    //商店数据表
    public DynamicTextAsset m_StoreTable;
    //其他玩家皮肤显示表
    public DynamicTextAsset m_AISkinTable;
    //分享提示文本数据表
    public DynamicTextAsset m_ShareTipsTable;

    //皮肤单位大小(默认128)
    public int m_SkinUnitSize = 128;
    //贴图大小(最大2048)
    public int m_SkinTexSize;
    //发光单位大小(默认128)
    public int m_GlowUnitSize = 128;
    //贴图大小(最大2048)
    public int m_GlowTexSize;

    //手机号码长度(中国大陆11位)
    public int m_PhoneDigit = 11;
    //验证码长度
    public int m_PhoneAuthDigit = 4;
    //登录密码最小长度
    public int m_MinPasswordDigit = 6;

    public int m_PhotoQuality = 85; //默认0.85,程序中会转换为[0,100]区间
    public int m_PhotoMaxResolution = 800; //头像最大分辨率
    public int m_PhotoPreviewResolution = 100; //裁切预览分辨率

    //背景音乐状态(true=打开,false=关闭)
    public bool MusicEnable = true;
    //音效状态(true=打开,false=关闭)
    public bool SoundEnable = true;
    //贴图描述
    private TexInfo[] m_TexInfo = new TexInfo[2];
    //图像质量 true高 false中低 
    public bool GraphicsQuality = false;
    public bool HandStatus = false;
    public bool BulletScreenStatus = true;
    public bool VoiceChatStatus = true;
    public SwiperInputType SwiperType = SwiperInputType.Swiper;
    public bool FullScreen = false;

    /// <summary>
    /// Set by the first instance that wakes. Later instances are destroyed in Awake and never
    /// replace it.
    /// </summary>
    public static GameSettings Inst;
    public Delegates.VoidCallback OnMusicChanged;
    public Delegates.VoidCallback OnSwiperChanged;
    public Delegates.VoidCallback OnGraphicsQualityChanged;
    public Delegates.VoidCallback OnHandStatusChanged;
    public Delegates.VoidCallback OnBulletScreenChanged;
    public Delegates.VoidCallback OnVoiceChatChanged;
    public Delegates.VoidCallback OnFullScreenChanged;

    private void Awake()
    {
        // Returns before touching any state, so the surviving instance's tables and preferences
        // stay as they were.
        if (Inst != null)
        {
            Destroy(this.gameObject);
            return;
        }
		Inst = this;
		// Pins culture-sensitive formatting and parsing on this thread to zh-cn, whatever the
		// device locale is.
		System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-cn");
		// Only localization is loaded here. The other tables stay unloaded until
		// ReLoadLocalResources is called.
		ReLoadLocalization();
		// DontDestroyOnLoad is only valid in play mode, so it is skipped when the component runs
		// outside play.
		if (Application.isPlaying)
		{
			DontDestroyOnLoad(this);
		}
		
        // Both atlases use a fixed 2-pixel gap between cells. The texture sizes must be set before
        // Awake runs.
        m_TexInfo[0] = new TexInfo(m_SkinTexSize, m_SkinUnitSize, 2);
        m_TexInfo[1] = new TexInfo(m_GlowTexSize, m_GlowUnitSize, 2);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Runs last so that Inspector values are already in place to act as fallbacks for keys
        // never stored.
        LoadPlayerSettings();
    }

    private void Update()
    {
        // Alt+Enter flips FullScreen. Saving then fires OnFullScreenChanged, because the stored
        // value now differs.
        if (Input.GetKeyDown(KeyCode.Return) && (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)))
        {
            GameSettings.Inst.FullScreen = !GameSettings.Inst.FullScreen;
            GameSettings.Inst.SavePlayerSettings();
        }
    }

    /// <summary>
    /// Each field's current value is the fallback for a missing key. Writing every value back
    /// ensures each key exists, so SetSetting's GetInt, which defaults to 0, compares against a
    /// real stored value.
    /// </summary>
    private void LoadPlayerSettings()
    {
        //读取玩家设置
        MusicEnable = PlayerPrefs.GetInt("MusicEnable", (MusicEnable) ? 1 : 0) > 0 ? true : false;
        SoundEnable = PlayerPrefs.GetInt("SoundEnable", (SoundEnable) ? 1 : 0) > 0 ? true : false;
        GraphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", (GraphicsQuality) ? 1 : 0) > 0 ? true : false;
        HandStatus = PlayerPrefs.GetInt("HandStatus", (HandStatus) ? 1 : 0) > 0 ? true : false;
        BulletScreenStatus = PlayerPrefs.GetInt("BulletScreenStatus", (BulletScreenStatus) ? 1 : 0) > 0 ? true : false;
        VoiceChatStatus = PlayerPrefs.GetInt("VoiceChatStatus", (VoiceChatStatus) ? 1 : 0) > 0 ? true : false;
        // The enum is stored as its int value and cast back without a range check.
        SwiperType = (SwiperInputType)PlayerPrefs.GetInt("SwiperType", ((int)SwiperType));
        FullScreen = PlayerPrefs.GetInt("FullScreen", (FullScreen) ? 1 : 0) > 0 ? true : false;

        PlayerPrefs.SetInt("MusicEnable", (MusicEnable) ? 1 : 0);
        PlayerPrefs.SetInt("SoundEnable", (SoundEnable) ? 1 : 0);
        PlayerPrefs.SetInt("GraphicsQuality", (GraphicsQuality) ? 1 : 0);
        PlayerPrefs.SetInt("HandStatus", (HandStatus) ? 1 : 0);
        PlayerPrefs.SetInt("BulletScreenStatus", (BulletScreenStatus) ? 1 : 0);
        PlayerPrefs.SetInt("VoiceChatStatus", (VoiceChatStatus) ? 1 : 0);
        PlayerPrefs.SetInt("SwiperType", (int)SwiperType);
        PlayerPrefs.SetInt("FullScreen", (FullScreen) ? 1 : 0);
    }

    private void ReLoadLocalization()
    {
		CSVReader.LoadCSVObjectStatic<Localization>(m_LocalizationTable.text, 0);
    }

    /// <summary>
    /// Must run before ContainsSensitiveWords or any reader of LocalResources tables. It reloads
    /// localization first and then replaces each LocalResources table from its asset's text.
    /// </summary>
    public void ReLoadLocalResources()
    {
        ReLoadLocalization();
        //载入资源表
        CSVReader.LoadCSVTable(m_SkinTable.text, out LocalResources.SkinTable, 1);
        CSVReader.LoadCSVTable(m_RandomNameTable.text, out LocalResources.RandomNameTable, 0);
        CSVReader.LoadCSVTable(m_ErrorTable.text, out LocalResources.ErrorTable, 0);
        CSVReader.LoadCSVTable(m_GradeTable.text, out LocalResources.GradeTable, 1);
        CSVReader.LoadCSVTable(m_GradeMappingTable.text, out LocalResources.GradeMappingTable, 0);
        CSVReader.LoadCSVTable(m_RegionMap.text, out LocalResources.RegionMap, 1);
        CSVReader.LoadCSVTable(m_BulletScreenTable.text, out LocalResources.BulletScreenTable, 0);
        CSVReader.LoadCSVTable(m_SensitiveWords.text, out LocalResources.SensitiveWordTable, 0);
        CSVReader.LoadCSVTable(m_GuideTable.text, out LocalResources.GuideTable, 0);
        CSVReader.LoadCSVTable(m_BoxTable.text, out LocalResources.BoxTable, 0);
        CSVReader.LoadCSVTable(m_DropItemTable.text, out LocalResources.DropItemTable, 0);
        CSVReader.LoadCSVTable(m_MedalTable.text, out LocalResources.MedalTable, 0);
        CSVReader.LoadCSVTable(m_LotteryTable.text, out LocalResources.LotteryTable, 0);
        CSVReader.LoadCSVTable(m_StoreTable.text, out LocalResources.StoreTable, 0);
        CSVReader.LoadCSVTable(m_AISkinTable.text, out LocalResources.AISkinTable, 1);
        CSVReader.LoadCSVTable(m_ShareTipsTable.text, out LocalResources.ShareTipsTable, 0);
    }

    /// <summary>
    /// Each key fires its callback only when the new value differs from the stored one, so calling
    /// this with nothing changed fires nothing.
    /// </summary>
    public void SavePlayerSettings()
    {
        //保存玩家设置
        SetSetting("MusicEnable", (MusicEnable) ? 1 : 0, OnMusicChanged);
        SetSetting("SoundEnable", (SoundEnable) ? 1 : 0, OnMusicChanged);
        SetSetting("GraphicsQuality", (GraphicsQuality) ? 1 : 0, OnGraphicsQualityChanged);
        SetSetting("HandStatus", (HandStatus) ? 1 : 0, OnHandStatusChanged);
        SetSetting("BulletScreenStatus", (BulletScreenStatus) ? 1 : 0, OnBulletScreenChanged);
        SetSetting("VoiceChatStatus", (VoiceChatStatus) ? 1 : 0, OnVoiceChatChanged);
        SetSetting("SwiperType", (int)SwiperType, OnSwiperChanged);
        SetSetting("FullScreen", (FullScreen) ? 1 : 0, OnFullScreenChanged);
        // Flushes the PlayerPrefs writes to storage.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Maps a uv inside cell i of the atlas to atlas coordinates. Cells are laid out row by row
    /// from cell 0. Example with 15 columns: i = 17 is column 2, row 1, so the offset is x = 2 ×
    /// (0.0625 + 0.00098) ≈ 0.127 and y ≈ 0.0635.
    /// </summary>
    public Vector2 TransformUV(TexType type, int i, Vector2 uv)
    {
        TexInfo info = m_TexInfo[(int)type];
        Vector2 vec = new Vector2();
        vec.x = (i % info.SkinColumn) * (info.SkinUVScale.x + info.Padding.x);
        vec.y = (i / info.SkinColumn) * (info.SkinUVScale.y + info.Padding.y);

        uv = MathUtility.Mul(uv, info.SkinUVScale) + vec;
        // Flips y so that row 0 sits at the top of the texture, since Unity's UV origin is at the
        // bottom-left.
        uv.y = 1 - uv.y;

        return uv;
    }

    /// <summary>
    /// Checks run in order, and the first failure shows its tip and returns false. UILobby.Current
    /// must exist whenever a name fails. The minimum length counts chars, while the maximum uses
    /// the ASCII-length measure.
    /// </summary>
    public bool ValidateName(string playerName)
    {
        if (string.IsNullOrEmpty(playerName)) { UILobby.Current.ShowTips(Localization.TipsInvalidName); return false; }
        if (playerName.Contains(" ")) { UILobby.Current.ShowTips(Localization.TipsNameNoSpace); return false; }
        if (playerName.Length < 2) { UILobby.Current.ShowTips(Localization.TipsNameTooShort); return false; }
        if (MathUtility.CalculateStringLengthInAscii(playerName) > 12) { UILobby.Current.ShowTips(Localization.TipsNameTooLong); return false; }
        // Needs SensitiveWordTable loaded by ReLoadLocalResources.
        if (Inst.ContainsSensitiveWords(playerName)) { UILobby.Current.ShowTips(Localization.TipsContainsSensitiveWord); return false; }
        return true;
    }

    //用于本地设置修改
    private void SetSetting(string key, int val, Delegates.VoidCallback t)
    {
        // A missing key reads as 0, so a value of 0 for a key never stored counts as unchanged.
        if (PlayerPrefs.GetInt(key) != val)
        {
            PlayerPrefs.SetInt(key, val);
            if (t != null) t();
        }
    }

    /// <summary>
    /// Scans every table entry each call and stops at the first entry that appears in text.
    /// string.Contains(string) is ordinal, so matching is case-sensitive.
    /// </summary>
    public bool ContainsSensitiveWords(string text)
    {
        for (int i = 0; i < LocalResources.SensitiveWordTable.Count; i++)
        {
            string word = LocalResources.SensitiveWordTable[i].Name.Trim();
            //空字符串会被任何文本包含，需跳过
            if (string.IsNullOrEmpty(word)) { continue; }
            if (text.Contains(word))
            {
                return true;
            }
        }

        return false;
    }

}
