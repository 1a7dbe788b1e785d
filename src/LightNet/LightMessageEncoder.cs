using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace LightNet
{
    /// <summary>
    /// Body format, all little-endian. A Binary message is its public instance fields in
    /// LightMessageRegister.GetFieldInfoList order (inherited ones included), each written as:
    /// bool/byte/sbyte 1 byte, short/ushort 2, int/uint 4, long/ulong 8, float 4 (IEEE), double 8;
    /// enum as its underlying type; string as int32 byte count + UTF-8 (null = count 0);
    /// T[] and List&lt;T&gt; as int32 count + elements (null = count 0); Vector2 x,y and Vector3 x,y,z
    /// as floats; a nested class or struct as its own fields, no presence marker (null = a
    /// default-constructed instance).
    /// A PackFloat* attribute on a float, Vector2 or Vector2[] packs each float component:
    /// AsUInt16(s) u16 round(clamp(v/s,0,1)*65535), read q/65535f*s; AsInt16(s) i16
    /// round(clamp(v/s,-1,1)*32767), read q/32767f*s; AsUInt16NoScale/AsInt16NoScale/AsInt8NoScale
    /// a clamped plain cast to u16/i16/i8, read back as is.
    /// A message without [Protocal(ProtocalKind.Binary)] has protocalID 0x2870 and its body is the
    /// u16 message id, then the UTF-8 of JsonUtility.ToJson.
    /// </summary>
    public static class LightMessageEncoder
    {
        public static BinaryPacket PackMessage(object msg)
        {
            Type type = msg.GetType();
            BinaryPacket packet = new BinaryPacket();
            packet.protocalID = LightMessageRegister.MessageProtocal[type];
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            if (packet.protocalID == (ushort)ProtocalKind.Json)
            {
                w.Write(LightMessageRegister.MessageType2ID[type]);
                w.Write(Encoding.UTF8.GetBytes(JsonUtility.ToJson(msg)));
            }
            else
            {
                WriteObject(w, type, msg);
            }
            packet.data = stream.GetBuffer();
            packet.Length = (int)stream.Length;
            return packet;
        }

        /// <summary>
        /// One form field per public field of the request (name = field name): null as "", a
        /// string as is, numbers and bools (True/False) and enums (by name) in invariant
        /// culture, arrays and objects as JsonUtility.ToJson of the value.
        /// </summary>
        public static WWWForm PackMessageWWWForm(object request, out ushort msgID)
        {
            Type type = request.GetType();
            msgID = LightMessageRegister.MessageType2ID[type];
            WWWForm form = new WWWForm();
            foreach (FieldInfo field in LightMessageDecoder.GetFields(type))
            {
                object v = field.GetValue(request);
                form.AddField(field.Name, v == null || v is IConvertible ? Convert.ToString(v, CultureInfo.InvariantCulture) : JsonUtility.ToJson(v));
            }
            return form;
        }

        static void WriteObject(BinaryWriter w, Type type, object obj)
        {
            if (obj == null)
            {
                obj = Activator.CreateInstance(type);
            }
            foreach (FieldInfo field in LightMessageDecoder.GetFields(type))
            {
                WriteValue(w, field.FieldType, field.GetValue(obj), LightMessageDecoder.GetPackFloat(field));
            }
        }

        static void WriteValue(BinaryWriter w, Type type, object v, PackFloat pack)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: w.Write(Convert.ToBoolean(v)); return;
                case TypeCode.Byte: w.Write(Convert.ToByte(v)); return;
                case TypeCode.SByte: w.Write(Convert.ToSByte(v)); return;
                case TypeCode.Int16: w.Write(Convert.ToInt16(v)); return;
                case TypeCode.UInt16: w.Write(Convert.ToUInt16(v)); return;
                case TypeCode.Int32: w.Write(Convert.ToInt32(v)); return;
                case TypeCode.UInt32: w.Write(Convert.ToUInt32(v)); return;
                case TypeCode.Int64: w.Write(Convert.ToInt64(v)); return;
                case TypeCode.UInt64: w.Write(Convert.ToUInt64(v)); return;
                case TypeCode.Double: w.Write((double)v); return;
                case TypeCode.Single:
                    if (pack != null) pack.Write(w, (float)v);
                    else w.Write((float)v);
                    return;
                case TypeCode.String:
                    byte[] bytes = Encoding.UTF8.GetBytes((string)v ?? "");
                    w.Write(bytes.Length);
                    w.Write(bytes);
                    return;
            }
            if (type == typeof(Vector2))
            {
                Vector2 v2 = (Vector2)v;
                WriteValue(w, typeof(float), v2.x, pack);
                WriteValue(w, typeof(float), v2.y, pack);
            }
            else if (type == typeof(Vector3))
            {
                Vector3 v3 = (Vector3)v;
                w.Write(v3.x);
                w.Write(v3.y);
                w.Write(v3.z);
            }
            else if (typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)v;
                Type elementType = LightMessageDecoder.GetElementType(type);
                w.Write(list == null ? 0 : list.Count);
                for (int i = 0; list != null && i < list.Count; i++)
                {
                    WriteValue(w, elementType, list[i], pack);
                }
            }
            else
            {
                WriteObject(w, type, v);
            }
        }
    }
}
