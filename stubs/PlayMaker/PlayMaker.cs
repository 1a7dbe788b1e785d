// Stand-in for the visual-scripting library HutongGames.PlayMaker: FSM variables, action attributes, and PlayMakerFSM running states of actions.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker
{
    public class FsmFloat { public float Value; public static implicit operator FsmFloat(float v) { return new FsmFloat { Value = v }; } }
    public class FsmInt { public int Value; public static implicit operator FsmInt(int v) { return new FsmInt { Value = v }; } }
    public class FsmBool { public bool Value; public static implicit operator FsmBool(bool v) { return new FsmBool { Value = v }; } }
    public class FsmString { public string Value = ""; public static implicit operator FsmString(string v) { return new FsmString { Value = v }; } }
    public class FsmVector2 { public Vector2 Value; }
    public class FsmGameObject { public GameObject Value; public static implicit operator FsmGameObject(GameObject v) { return new FsmGameObject { Value = v }; } }
    public class FsmObject { public UnityEngine.Object Value; public static implicit operator FsmObject(UnityEngine.Object v) { return new FsmObject { Value = v }; } }

    public class FsmEvent
    {
        public readonly string Name;
        public FsmEvent(string name) { Name = name; }
    }

    public enum UIHint { None, Variable, Tag }

    [AttributeUsage(AttributeTargets.Class)] public class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RequiredFieldAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    [AttributeUsage(AttributeTargets.Field)] public class ObjectTypeAttribute : Attribute { public ObjectTypeAttribute(Type type) { } }
    [AttributeUsage(AttributeTargets.Field)] public class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }

    /// <summary>One step of a state. The editor calls Reset when an action is added; here the constructor does, so values set after construction are the designer's.</summary>
    public abstract class FsmStateAction
    {
        internal bool m_Finished;
        protected FsmStateAction() { Reset(); }
        public Fsm Fsm { get; internal set; }
        public FsmState State { get; internal set; }
        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public void Finish() { m_Finished = true; }
    }

    /// <summary>A state: its actions, run in order, and the event name → next state map.</summary>
    public class FsmState
    {
        public readonly string Name;
        internal readonly FsmStateAction[] m_Actions;
        internal readonly Dictionary<string, string> m_Transitions = new Dictionary<string, string>();
        internal FsmState(string name, FsmStateAction[] actions) { Name = name; m_Actions = actions; }
        /// <summary>Goes to state next when eventName is sent while this state is active.</summary>
        public FsmState On(string eventName, string next) { m_Transitions[eventName] = next; return this; }
    }

    public class Fsm
    {
        public const string Finished = "FINISHED";
        internal readonly List<FsmState> m_States = new List<FsmState>();
        internal FsmState m_Active;
        int m_Entries; // counts state entries, so an action's OnEnter that changed state stops the rest
        bool m_FinishedSent;
        public PlayMakerFSM Owner { get; internal set; }
        public string StartState;
        public string ActiveStateName { get { return m_Active != null ? m_Active.Name : ""; } }

        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }
        public void Event(string eventName)
        {
            string next;
            if (m_Active == null || eventName == null || !m_Active.m_Transitions.TryGetValue(eventName, out next)) return;
            foreach (FsmStateAction a in m_Active.m_Actions) a.OnExit();
            Enter(m_States.Find(s => s.Name == next));
        }

        internal void Enter(FsmState state)
        {
            m_Active = state;
            m_FinishedSent = false;
            if (state == null) return;
            int entry = ++m_Entries;
            foreach (FsmStateAction a in state.m_Actions) a.m_Finished = false;
            foreach (FsmStateAction a in state.m_Actions)
            {
                a.OnEnter();
                if (entry != m_Entries) return;
            }
            CheckFinished();
        }

        internal void Update()
        {
            if (m_Active == null) return;
            int entry = m_Entries;
            foreach (FsmStateAction a in m_Active.m_Actions)
            {
                if (!a.m_Finished) a.OnUpdate();
                if (entry != m_Entries) return;
            }
            CheckFinished();
        }

        // FINISHED is sent once all actions of the active state have called Finish.
        void CheckFinished()
        {
            if (m_FinishedSent || Array.Exists(m_Active.m_Actions, a => !a.m_Finished)) return;
            m_FinishedSent = true;
            Event(Finished);
        }
    }
}

/// <summary>Runs one Fsm on its object: the start state is entered in Start, and active actions are updated each frame.</summary>
public class PlayMakerFSM : MonoBehaviour
{
    readonly Fsm m_Fsm = new Fsm();

    public Fsm Fsm { get { m_Fsm.Owner = this; return m_Fsm; } }
    public string ActiveStateName { get { return m_Fsm.ActiveStateName; } }

    /// <summary>Builds a state in code (the first one added is the start state). Fsm variables left null get blank ones, as at run time.</summary>
    public FsmState AddState(string name, params FsmStateAction[] actions)
    {
        FsmState state = new FsmState(name, actions);
        foreach (FsmStateAction a in actions)
        {
            a.Fsm = Fsm; a.State = state;
            foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType.Namespace == typeof(Fsm).Namespace && f.GetValue(a) == null && f.FieldType != typeof(FsmEvent))
                    f.SetValue(a, Activator.CreateInstance(f.FieldType));
        }
        if (m_Fsm.StartState == null) m_Fsm.StartState = name;
        m_Fsm.m_States.Add(state);
        return state;
    }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }

    void Start() { Fsm.Enter(m_Fsm.m_States.Find(s => s.Name == m_Fsm.StartState)); }
    void Update() { m_Fsm.Update(); }
}
