/*
 * Declares the attributes that describe message classes to the rest of LightNet: an id, a protocol
 * kind, a discardable marker, and per-field float packing. Each PackFloat subclass writes one
 * float in 1 or 2 bytes with its Write and rebuilds it with its Read, so both sides must use the
 * same subclass and scale for a field.
 */
using System;
using System.IO;

namespace LightNet
{
    // 消息ID, 带非零 id 的类型会被 LightMessageRegister 注册
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MessageID : Attribute
    {
        public ushort id;
        public MessageID(ushort id) { this.id = id; }
    }

    // 协议类型, 没有此特性的消息按 Json 发送
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class Protocal : Attribute
    {
        public ProtocalKind type;
        public Protocal(ProtocalKind type) { this.type = type; }
    }

    // 未处理的同类型旧消息可被新消息替换
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class Discardable : Attribute
    {
    }

    /// <summary>
    /// Packs a float field, each component of a Vector2, or each element of a Vector2[] (see
    /// LightMessageEncoder for the rules).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PackFloat : Attribute
    {
        public abstract void Write(BinaryWriter w, float v);
        public abstract float Read(BinaryReader r);

        /// <summary>
        /// Bounds are inclusive, and a value already inside is returned unchanged.
        /// </summary>
        protected static float Clamp(float v, float min, float max)
        {
            return v < min ? min : (v > max ? max : v);
        }
        /// <summary>
        /// Rounds halves away from zero, so 0.5 gives 1 and -0.5 gives -1, where plain Math.Round
        /// would give 0 for both.
        /// </summary>
        protected static int Round(float v)
        {
            return (int)Math.Round(v, MidpointRounding.AwayFromZero);
        }
    }

    public class PackFloatAsUInt16 : PackFloat
    {
        public float scale;
        public PackFloatAsUInt16(float scale) { this.scale = scale; }
        /// <summary>
        /// With scale 10, v = 2.5 gives 0.25 * 65535 = 16383.75, written as 16384, which reads back
        /// as about 2.50004; negatives become 0 and anything above scale becomes 65535.
        /// </summary>
        public override void Write(BinaryWriter w, float v) { w.Write((ushort)Round(Clamp(v / scale, 0, 1) * 65535)); }
        public override float Read(BinaryReader r) { return r.ReadUInt16() / 65535f * scale; }
    }

    public class PackFloatAsInt16 : PackFloat
    {
        public float scale;
        public PackFloatAsInt16(float scale) { this.scale = scale; }
        /// <summary>
        /// With scale 10, v = -5 gives -16383.5, rounded to -16384; -32768 is never written.
        /// </summary>
        public override void Write(BinaryWriter w, float v) { w.Write((short)Round(Clamp(v / scale, -1, 1) * 32767)); }
        public override float Read(BinaryReader r) { return r.ReadInt16() / 32767f * scale; }
    }

    public class PackFloatAsUInt16NoScale : PackFloat
    {
        /// <summary>
        /// The cast drops the fraction toward zero, so 3.7 is sent as 3.
        /// </summary>
        public override void Write(BinaryWriter w, float v) { w.Write((ushort)Clamp(v, 0, 65535)); }
        public override float Read(BinaryReader r) { return r.ReadUInt16(); }
    }

    public class PackFloatAsInt16NoScale : PackFloat
    {
        public override void Write(BinaryWriter w, float v) { w.Write((short)Clamp(v, -32768, 32767)); }
        public override float Read(BinaryReader r) { return r.ReadInt16(); }
    }

    public class PackFloatAsInt8NoScale : PackFloat
    {
        public override void Write(BinaryWriter w, float v) { w.Write((sbyte)Clamp(v, -128, 127)); }
        public override float Read(BinaryReader r) { return r.ReadSByte(); }
    }
}
