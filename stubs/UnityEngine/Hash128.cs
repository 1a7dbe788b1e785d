// Stands in for the engine's Hash128 (a 128-bit hash written as 32 hex digits).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128
    {
        uint u0, u1, u2, u3;

        // Reads up to 32 hex digits; missing or bad digits count as 0.
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").PadRight(32, '0');
            uint[] u = new uint[4];
            for (int i = 0; i < 4; i++)
                uint.TryParse(s.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out u[i]);
            return new Hash128 { u0 = u[0], u1 = u[1], u2 = u[2], u3 = u[3] };
        }

        public override string ToString() { return u0.ToString("x8") + u1.ToString("x8") + u2.ToString("x8") + u3.ToString("x8"); }
    }
}
