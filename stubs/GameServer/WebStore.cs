// Stand-in for the game's web server, store and box part: skins for coins, diamonds or pieces, pieces and universal pieces, and the four box slots with their unlock times; boxes are drawn from the Box and DropItem tables.
using System;
using System.Collections.Generic;
using System.Linq;
using GameMessages;
using UnityEngine;

namespace GameServer
{
    using SkinInfo = GameMessages.SkinInfo;

    public partial class WebHandlers
    {
        public const int BoxSlots = 4, FirstBox = 1, MvpBox = 3, NewcomerBox = 6;

        /// <summary>A player's pieces by skin id (0: universal pieces), box slots (null: empty; cdEndTimestamp 0: not unlocking) and the boxes due to open by type.</summary>
        public class Assets
        {
            public readonly Dictionary<int, int> pieces = new Dictionary<int, int> { { 0, 0 } };
            public readonly BoxItemInfo[] slots = new BoxItemInfo[BoxSlots];
            public readonly List<(int box, BoxType type)> due = new List<(int, BoxType)>();
        }

        readonly Dictionary<uint, Assets> m_Assets = new Dictionary<uint, Assets>();
        readonly List<StoreItem> m_StoreTable = Table<StoreItem, List<StoreItem>>("Store");
        readonly IdBasedList<global::SkinInfo> m_SkinTable = Table<global::SkinInfo, IdBasedList<global::SkinInfo>>("Skin", 1);
        readonly IdBasedList<BoxInfo> m_BoxTable = Table<BoxInfo, IdBasedList<BoxInfo>>("Box");
        readonly IdBasedList<DropItem> m_DropTable = Table<DropItem, IdBasedList<DropItem>>("DropItem");
        readonly System.Random m_Dice = new System.Random();
        static readonly int[] s_MostOfDraw = { 0, 10, 1, 5, 3 }; // by DropItemType: diamonds, skin, skin pieces, universal pieces

        static L Table<T, L>(string name, int startline = 0) where T : new() where L : IList<T>, new()
        {
            L t;
            CSVReader.LoadCSVTable<T, L>(Resources.Load<TextAsset>("Tables/" + name).text, out t, startline);
            return t;
        }

        public Assets AssetsOf(Player p)
        {
            Assets a;
            if (!m_Assets.TryGetValue(p.roleID, out a))
            {
                // A new player finds a box in the first slot, and the newcomer's box is due.
                m_Assets[p.roleID] = a = new Assets();
                GiveBox(p, FirstBox, BoxType.Store);
                GiveBox(p, NewcomerBox, BoxType.Special);
            }
            return a;
        }

        /// <summary>Gives a box: a Store box goes into the first empty slot (position -1 when all are full, and it is lost), any other is due to open by its type.</summary>
        public BoxItemInfo GiveBox(Player p, int boxID, BoxType type)
        {
            Assets a = AssetsOf(p);
            if (type != BoxType.Store) { a.due.Add((boxID, type)); return null; }
            int i = Array.IndexOf(a.slots, null);
            return i < 0 ? new BoxItemInfo { boxPosition = -1, boxID = boxID } : a.slots[i] = new BoxItemInfo { boxPosition = i, boxID = boxID };
        }

        /// <summary>The first box of this type due to open, or 0.</summary>
        public int DueBox(Player p, BoxType type) { return AssetsOf(p).due.Find(d => d.type == type).box; }

        /// <summary>The player's pieces, universal ones (skin 0) first, as PlayerInfo and AssetsInfo carry them.</summary>
        public SkinPieceInfo[] Pieces(Player p) { return AssetsOf(p).pieces.OrderBy(k => k.Key).Select(k => new SkinPieceInfo { skinID = k.Key, pieceNum = k.Value }).ToArray(); }

        static bool Live(SkinInfo s) { return s.expiredTimeStamp < 0 || s.expiredTimeStamp > Now; }
        SkinInfo Owned(Player p, int skinID) { return p.skins.Find(s => s.skinID == skinID && Live(s)); }

        // Adds the time to the skin (from now if it has run out); -1 is for ever.
        SkinInfo AddSkin(Player p, int skinID, int time)
        {
            SkinInfo s = p.skins.Find(o => o.skinID == skinID);
            if (s == null) p.skins.Add(s = new SkinInfo { skinID = skinID });
            if (s.expiredTimeStamp >= 0) s.expiredTimeStamp = time < 0 ? -1 : Math.Max(s.expiredTimeStamp, Now) + time;
            return s;
        }

        static int ObtainType(string getType)
        {
            string[] names = { "Buy", "Compose", "Level", "Grade" }; // the SkinObtainType flags
            return Enumerable.Range(0, 4).Where(i => getType.Contains(names[i])).Sum(i => 1 << i);
        }

        HttpResponseSkinStore SkinStore(HttpRequestSkinStore r, Player p)
        {
            return new HttpResponseSkinStore
            {
                skins = m_StoreTable.Select(i => new SkinStoreItemInfo
                {
                    id = i.id, skinID = i.skinID, costCoin = i.costCoin, costDiamond = i.costDiamond, sellStartTimeStamp = i.startTimeStamp,
                    sellEndTimeStamp = i.endTimeStamp, showPriority = i.pos, expiredTime = i.expiredTime, obtainType = ObtainType(i.getType),
                    needPiece = i.needPieces, canUseAll = i.canUseAll,
                }).ToArray()
            };
        }

        // Type 0 pays the item's coins and diamonds; type 1 composes it from the skin's pieces and at most canUseAll universal pieces.
        HttpResponseBuySkin BuySkin(HttpRequestBuySkin r, Player p)
        {
            StoreItem i = m_StoreTable.Find(o => o.id == r.id);
            if (i == null || Now < i.startTimeStamp || i.endTimeStamp > 0 && Now > i.endTimeStamp) return Error<HttpResponseBuySkin>(1, "not on sale: " + r.id);
            if ((ObtainType(i.getType) & (r.type == 0 ? SkinObtainType.Buy : SkinObtainType.Compose)) == 0) return Error<HttpResponseBuySkin>(1, "not to get so: " + r.id);
            SkinInfo s = Owned(p, i.skinID);
            if (s != null && s.expiredTimeStamp < 0) return Error<HttpResponseBuySkin>(1, "owned for ever: " + i.skinID);
            Dictionary<int, int> pieces = AssetsOf(p).pieces;
            if (r.type == 0)
            {
                if (p.gold < i.costCoin) return Error<HttpResponseBuySkin>(201, "not enough coins");
                if (p.diamonds < i.costDiamond) return Error<HttpResponseBuySkin>(202, "not enough diamonds");
                p.gold -= i.costCoin;
                p.diamonds -= i.costDiamond;
            }
            else
            {
                int own = Math.Min(pieces.GetValueOrDefault(i.skinID), i.needPieces), all = i.needPieces - own;
                if (all > Math.Min(pieces[0], i.canUseAll)) return Error<HttpResponseBuySkin>(1, "not enough pieces");
                pieces[i.skinID] = pieces.GetValueOrDefault(i.skinID) - own;
                pieces[0] -= all;
            }
            return new HttpResponseBuySkin { skin = AddSkin(p, i.skinID, i.expiredTime) };
        }

        HttpResponseChangeSkin ChangeSkin(HttpRequestChangeSkin r, Player p)
        {
            if (Owned(p, r.skinID) == null) return Error<HttpResponseChangeSkin>(1, "skin not owned: " + r.skinID);
            p.currentSkin = r.skinID;
            return new HttpResponseChangeSkin { skinID = r.skinID };
        }

        // Each of num lots of the owned skin's ExchangeNum pieces (Skin table) makes one universal piece.
        HttpResponseBase ExchangePiece(HttpRequestExchangePiece r, Player p)
        {
            Dictionary<int, int> pieces = AssetsOf(p).pieces;
            global::SkinInfo skin = m_SkinTable.Find(r.id);
            if (r.id == 0 || skin == null || Owned(p, r.id) == null || r.num <= 0 || pieces.GetValueOrDefault(r.id) < r.num * skin.ExchangeNum)
                return Error<HttpResponseBase>(1, "cannot exchange " + r.num + " lots of skin " + r.id);
            pieces[r.id] -= r.num * skin.ExchangeNum;
            pieces[0] += r.num;
            return new HttpResponseBase();
        }

        HttpResponseAssetsInfo AssetsInfo(HttpRequestAssetsInfo r, Player p)
        {
            return new HttpResponseAssetsInfo
            {
                gold = p.gold, diamonds = p.diamonds, skinsOwned = p.skins.Where(Live).ToArray(),
                currentSkin = p.skins.Find(s => s.skinID == p.currentSkin) ?? new SkinInfo(), skinsOwnedPiece = Pieces(p),
            };
        }

        HttpResponseBoxList BoxList(HttpRequestBoxList r, Player p)
        {
            return new HttpResponseBoxList { boxList = AssetsOf(p).slots.Where(b => b != null).ToArray() };
        }

        static BoxItemInfo Slot(BoxItemInfo[] slots, int i) { return i >= 0 && i < slots.Length ? slots[i] : null; }

        // One box unlocks at a time; it is ready OpenCostTime minutes later.
        HttpResponseBoxUnlock BoxUnlock(HttpRequestBoxUnlock r, Player p)
        {
            BoxItemInfo[] slots = AssetsOf(p).slots;
            BoxItemInfo b = Slot(slots, r.boxPosition);
            if (b == null || b.cdEndTimestamp != 0) return Error<HttpResponseBoxUnlock>(1, "no locked box at " + r.boxPosition);
            if (slots.Any(o => o != null && o.cdEndTimestamp > Now)) return Error<HttpResponseBoxUnlock>(1, "another box is unlocking");
            b.cdEndTimestamp = Now + (int)(m_BoxTable.Get(b.boxID).OpenCostTime * 60);
            return new HttpResponseBoxUnlock { boxPosition = b.boxPosition, cdEndTimestamp = b.cdEndTimestamp };
        }

        // A ready box opens free; one not ready costs its minutes left (all of OpenCostTime if not unlocking) times OpenCostDiamond, as the client counts them.
        HttpResponseBoxOpenByPosition BoxOpenByPosition(HttpRequestBoxOpenByPosition r, Player p)
        {
            BoxItemInfo[] slots = AssetsOf(p).slots;
            BoxItemInfo b = Slot(slots, r.boxPosition);
            if (b == null) return Error<HttpResponseBoxOpenByPosition>(1, "no box at " + r.boxPosition);
            BoxInfo box = m_BoxTable.Get(b.boxID);
            int left = b.cdEndTimestamp == 0 ? (int)(box.OpenCostTime * 60) : b.cdEndTimestamp - Now;
            int cost = left > 0 ? Mathf.CeilToInt(Mathf.CeilToInt(left / 60f) * box.OpenCostDiamond) : 0;
            if (left > 0 && box.OpenCostDiamond <= 0) return Error<HttpResponseBoxOpenByPosition>(401, "box not ready");
            if (p.diamonds < cost) return Error<HttpResponseBoxOpenByPosition>(202, "not enough diamonds: " + cost);
            p.diamonds -= cost;
            slots[r.boxPosition] = null;
            return new HttpResponseBoxOpenByPosition { boxPosition = r.boxPosition, itemList = Open(p, b.boxID) };
        }

        HttpResponseBoxOpenByTypeID BoxOpenByTypeID(HttpRequestBoxOpenByTypeID r, Player p)
        {
            List<(int box, BoxType type)> due = AssetsOf(p).due;
            int i = due.FindIndex(d => d.box == r.boxID && (int)d.type == r.boxType);
            if (i < 0) return Error<HttpResponseBoxOpenByTypeID>(401, "no " + (BoxType)r.boxType + " box " + r.boxID + " due");
            due.RemoveAt(i);
            return new HttpResponseBoxOpenByTypeID { itemList = Open(p, r.boxID) };
        }

        // A box holds its coins (CoinsRange) and 1 + Mvp draws among the DropItem rows of diamonds, skins, skin pieces and
        // universal pieces, and they go to the player.
        ItemInfo[] Open(Player p, int boxID)
        {
            BoxInfo box = m_BoxTable.Get(boxID);
            int[] coins = box.CoinsRange.Split('-').Select(int.Parse).ToArray();
            List<ItemInfo> items = new List<ItemInfo> { new ItemInfo { itemID = m_DropTable.Find(d => d.Type == DropItemType.Gold).Id, itemCount = m_Dice.Next(coins[0], coins[coins.Length - 1] + 1) } };
            DropItem[] draws = m_DropTable.Where(d => d.Type > DropItemType.Gold && d.Type <= DropItemType.UniversalDebris).ToArray();
            for (int i = 0; i <= box.Mvp; i++)
            {
                DropItem d = draws[m_Dice.Next(draws.Length)];
                items.Add(new ItemInfo { itemID = d.Id, itemCount = m_Dice.Next(1, s_MostOfDraw[(int)d.Type] + 1) });
            }
            foreach (ItemInfo it in items) Grant(p, it.itemID, it.itemCount);
            return items.ToArray();
        }
    }
}
