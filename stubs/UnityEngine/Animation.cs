// Stand-in for the engine's Animator and ParticleSystem: the animator keeps its parameters, and nothing animates or emits.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void Stop() { m_Triggers.Clear(); }
    }

    public sealed class ParticleSystem : Component { }
}
