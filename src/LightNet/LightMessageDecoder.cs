/*
 * Turns a received packet into a message object. The message id comes from the protocol id, or for
 * JSON packets from the first two bytes of the body. That id maps to a registered type whose
 * protocol must match the packet's. JSON bodies go to JsonUtility. Binary bodies are read by
 * reflection, one field at a time in the order the register lists them, recursing into nested
 * objects and lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace LightNet
{
    /// <summary>
    /// Reads the bodies LightMessageEncoder writes (the format is described there). Runs on the
    /// socket threads and on the local server's thread.
    /// </summary>
    public static class LightMessageDecoder
    {
        static object s_FieldsLock = new object();

        // 未知消息或解析失败时返回null
        public static object UnPackMessage(BinaryPacket packet)
        {
            try
            {
                bool json = packet.protocalID == (ushort)ProtocalKind.Json;
                ushort id = json ? BitConverter.ToUInt16(packet.data, 0) : packet.protocalID;
                Type type;
                // A known id sent under the wrong protocol is rejected like an unknown one.
                if (!LightMessageRegister.MessageID2Type.TryGetValue(id, out type) || LightMessageRegister.MessageProtocal[type] != packet.protocalID)
                {
                    LogUtility.LogWarning("Unknown message id " + id);
                    return null;
                }
                if (json)
                {
                    // The text starts after the two id bytes.
                    return JsonUtility.FromJson(Encoding.UTF8.GetString(packet.data, 2, packet.Length - 2), type);
                }
                // Only the first Length bytes of data are read.
                return ReadObject(new BinaryReader(new MemoryStream(packet.data, 0, packet.Length)), type);
            }
            catch (Exception ex)
            {
                // A read past the end or any other exception also yields null, so the caller never
                // sees the exception.
                LogUtility.LogWarning("Decode message " + packet.protocalID + " failed: " + ex.Message);
                return null;
            }
        }

        // 解析从偏移0开始、不带包头的消息体
        public static T Deserialize<T>(byte[] data)
        {
            // Unlike UnPackMessage, a bad body throws here.
            return (T)ReadObject(new BinaryReader(new MemoryStream(data)), typeof(T));
        }

        // GetFieldInfoList's cache has no lock of its own
        internal static List<FieldInfo> GetFields(Type type)
        {
            lock (s_FieldsLock)
            {
                return LightMessageRegister.GetFieldInfoList(type);
            }
        }

        internal static PackFloat GetPackFloat(FieldInfo field)
        {
            return LightMessageRegister.GetAttribute<PackFloat>(LightMessageRegister.GetCustomAttributes(field));
        }

        internal static Type GetElementType(Type listType)
        {
            return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
        }

        static object ReadObject(BinaryReader r, Type type)
        {
            // Class types need a public parameterless constructor for this call.
            object obj = Activator.CreateInstance(type);
            foreach (FieldInfo field in GetFields(type))
            {
                // Bytes are read in field order, so the writer must use the same order.
                field.SetValue(obj, ReadValue(r, field.FieldType, GetPackFloat(field)));
            }
            return obj;
        }

        // 长度不能超过剩余字节数
        static int ReadCount(BinaryReader r)
        {
            int count = r.ReadInt32();
            // Example: with 10 bytes left, a count of 11 or of -1 throws, so a corrupt length
            // cannot create a huge string or array.
            if (count < 0 || count > r.BaseStream.Length - r.BaseStream.Position)
            {
                throw new InvalidDataException("Bad count " + count);
            }
            return count;
        }

        static object ReadValue(BinaryReader r, Type type, PackFloat pack)
        {
            object v = null;
            // An enum field gets the type code of its underlying integer, so it is read as that
            // integer and turned back into the enum below.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: v = r.ReadBoolean(); break;
                case TypeCode.Byte: v = r.ReadByte(); break;
                case TypeCode.SByte: v = r.ReadSByte(); break;
                case TypeCode.Int16: v = r.ReadInt16(); break;
                case TypeCode.UInt16: v = r.ReadUInt16(); break;
                case TypeCode.Int32: v = r.ReadInt32(); break;
                case TypeCode.UInt32: v = r.ReadUInt32(); break;
                case TypeCode.Int64: v = r.ReadInt64(); break;
                case TypeCode.UInt64: v = r.ReadUInt64(); break;
                case TypeCode.Double: v = r.ReadDouble(); break;
                // A PackFloat attribute on the field picks its own encoding; otherwise the value
                // is a plain 4-byte float.
                case TypeCode.Single: v = pack != null ? pack.Read(r) : r.ReadSingle(); break;
                // A string is an Int32 byte count followed by that many UTF-8 bytes.
                case TypeCode.String: v = Encoding.UTF8.GetString(r.ReadBytes(ReadCount(r))); break;
            }
            if (v != null)
            {
                return type.IsEnum ? Enum.ToObject(type, v) : v;
            }
            if (type == typeof(Vector2))
            {
                // Vector2 components follow the field's PackFloat, while a Vector3 is always three
                // raw 4-byte floats.
                return new Vector2((float)ReadValue(r, typeof(float), pack), (float)ReadValue(r, typeof(float), pack));
            }
            if (type == typeof(Vector3))
            {
                return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                Type elementType = GetElementType(type);
                int count = ReadCount(r);
                // An array is made at its full size and filled by index; a list is made empty and
                // appended to.
                IList list = type.IsArray ? Array.CreateInstance(elementType, count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    // Elements inherit the field's PackFloat, so a packed float array packs each
                    // element.
                    object e = ReadValue(r, elementType, pack);
                    if (type.IsArray) list[i] = e;
                    else list.Add(e);
                }
                return list;
            }
            // Any other type is read as a nested object, field by field.
            return ReadObject(r, type);
        }
    }
}
