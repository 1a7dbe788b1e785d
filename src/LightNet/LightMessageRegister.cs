/*
 * Builds lookup tables between message types and ushort IDs once, in the static constructor. It
 * scans every type in the assembly that declares this class and keeps those carrying a non-zero
 * MessageID attribute. Each registered type also gets a protocol value and a discardable flag,
 * which other code reads by type; LightNetManager.OnDecodePacket, for example, indexes
 * MessageDiscardable. Two reflection caches serve callers that walk message fields: field
 * attributes keyed by metadata token, and public instance field lists per type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
namespace LightNet
{
    /// <summary>
    /// 网络消息统一注册器
    /// 
    /// 使用方法：
    /// 给消息类设置 MessageID 特性，程序集中带有非零 id 的类型会被自动注册
    /// </summary>
    public static class LightMessageRegister
    {
        /// <summary>
        /// The first type seen for an ID is kept; a later type with the same ID is logged and left
        /// out of every table.
        /// </summary>
        public static Dictionary<ushort, Type> MessageID2Type = new Dictionary<ushort, Type>();
        public static Dictionary<Type, ushort> MessageType2ID = new Dictionary<Type, ushort>();
        /// <summary>
        /// Holds the type's own ID when it carries a Protocal attribute of kind Binary, and
        /// otherwise the fixed default returned by GetProtocal.
        /// </summary>
        public static Dictionary<Type, ushort> MessageProtocal = new Dictionary<Type, ushort>();
        /// <summary>
        /// True when the type carries the Discardable attribute, so a newer message of that type
        /// replaces a queued one instead of being appended.
        /// </summary>
        public static Dictionary<Type, bool> MessageDiscardable = new Dictionary<Type, bool>();
        /// <summary>
        /// Keyed by FieldInfo.MetadataToken and read and written only under the lock in
        /// GetCustomAttributes.
        /// </summary>
        private static Dictionary<int, object[]> cacheAttributes = new Dictionary<int, object[]>();
        /// <summary>
        /// Filled per type on its first request in GetFieldInfoList.
        /// </summary>
        private static Dictionary<Type, List<FieldInfo>> cachedTypeFields = new Dictionary<Type, List<FieldInfo>>();

        static LightMessageRegister()
        {
            // Only the assembly that contains this class is scanned, so message types defined in
            // other assemblies are not registered here.
            Assembly assembly = Assembly.GetAssembly(typeof(LightMessageRegister));
            Type[] types = assembly.GetTypes();
            foreach (Type t in types)
            {
                // GetMessageID returns 0 for types without the attribute, so ID 0 can never be
                // registered.
                if (GetMessageID(t) != 0)
                {
                    RegisterMessage(t);
                }
            }
        }
        private static void RegisterMessage(Type t)
        {
            ushort messageID = LightMessageRegister.GetMessageID(t);
            // Rejects both an ID that is already taken and a type that is already registered. For
            // example, if two classes are both marked with id 5, the second is logged and added to
            // none of the four tables.
            if (MessageID2Type.ContainsKey(messageID) || MessageType2ID.ContainsKey(t))
            {
                LogUtility.LogWarning("Duplicate Message Registed:" + t.Name + " with ID=" + messageID);
                return;
            }
            MessageID2Type.Add(messageID, t);
            MessageType2ID.Add(t, messageID);
            // This must come after the MessageType2ID.Add above, because GetProtocal reads that
            // table for Binary types.
            MessageProtocal.Add(t, LightMessageRegister.GetProtocal(t));
            MessageDiscardable.Add(t, ContainsAttribute<Discardable>(t));
        }

        private static ushort GetProtocal(Type type)
        {
            // Returned for every type that has no Protocal attribute of kind Binary.
            ushort id = 0x2870;
            object[] attributes = type.GetCustomAttributes(typeof(Protocal), false);
            if (attributes.Length > 0)
            {
                Protocal protocal = attributes[0] as Protocal;
                if (protocal.type == ProtocalKind.Binary)
                {
                    return LightMessageRegister.MessageType2ID[type];
                }
            }
            return id;
        }

        private static bool ContainsAttribute<T>(Type type)
        {
            object[] attributes = type.GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0;
        }

        private static ushort GetMessageID(Type type)
        {
            // Passing inherit=false ignores attributes declared on base classes, and only the
            // first MessageID attribute found is used.
            object[] messageIDAttributes = type.GetCustomAttributes(typeof(MessageID), false);
            if (messageIDAttributes.Length > 0)
            {
                MessageID messageID = (MessageID)messageIDAttributes[0];
                return messageID.id;
            }
            return 0;
        }
        /// <summary>
        /// Returns the first element that can be cast to T, or null when the array is null or holds
        /// no match.
        /// </summary>
        public static T GetAttribute<T>(object[] customAttributes) where T : class
        {
            if (customAttributes != null)
            {
                for (int i = 0; i < customAttributes.Length; i++)
                {
                    T local = customAttributes[i] as T;
                    if (local != null)
                    {
                        return local;
                    }
                }
            }
            return default(T);
        }


        public static object[] GetCustomAttributes(FieldInfo field)
        {
            lock (cacheAttributes)
            {
                int meta = field.MetadataToken;
                if (!cacheAttributes.ContainsKey(meta))
                {
                    cacheAttributes.Add(meta, field.GetCustomAttributes(false));
                }
                return cacheAttributes[meta];
            }
        }
        public static List<FieldInfo> GetFieldInfoList(Type type)
        {
            List<FieldInfo> list = null;
            if (!cachedTypeFields.TryGetValue(type, out list))
            {
                // Sorting by metadata token gives each type a fixed field order, whereas the order
                // returned by GetFields is not guaranteed.
                list = new List<FieldInfo>(from field in type.GetFields(BindingFlags.Instance | BindingFlags.Public)
                                           orderby field.MetadataToken
                                           select field);
                cachedTypeFields.Add(type, list);
            }
            return list;
        }
    }
}
