/*
 * Runs LocalServerSP, the in-process single-player server, by queueing commands with AddCmd, as
 * the single-player scene does. A Recorder component collects the head, body, bean and killer
 * messages that GameNetManager hands to its listeners. The constructor swaps the random-name and
 * AI-skin tables for one-entry versions, and Dispose puts the originals back. The field
 * initializers capture those originals before the constructor body replaces them. The single test
 * starts the server, creates the player at the center, and checks movement, bean spawning and
 * eating. It then adds AI and steers the player into another slither's body until something other
 * than the border kills it. The server is stopped in a finally block so that a failed assertion
 * does not leave it running into the next test.
 */
using System.Collections.Generic;
using GameMessages;
using UnityEngine;
using Xunit;

/// <summary>
/// src's LocalServerSP on the snake_core stand-in, driven as InGameSceneSP drives it; its messages are
/// taken where GameNetManager hands them to the scene's listeners.
/// </summary>
public class LocalServerTests : EngineTest
{
    /// <summary>
    /// This is the player ID used in every command, and it tells the player's own entries apart
    /// from the AI in sync messages.
    /// </summary>
    const uint Player = 1;
    /// <summary>
    /// The arena is a circle of this radius centered at (Radius, Radius), as the spawn position and
    /// bean checks below assume.
    /// </summary>
    const float Radius = 30f;

    class Recorder : GameNetBehaviour
    {
        public RpcSlitherHeadSync head;
        public RpcSlitherBodySync body;
        public float headTime;
        public readonly List<BeanInfo> spawned = new List<BeanInfo>();
        public readonly List<RpcBeanDevoured> devoured = new List<RpcBeanDevoured>();
        public readonly List<RpcKiller> killers = new List<RpcKiller>();
        public readonly HashSet<uint> others = new HashSet<uint>();
        /// <summary>
        /// The receive time of each head sync is recorded so that the expected distance can be
        /// computed from the real time between two syncs.
        /// </summary>
        public override void OnSlitherHeadSync(RpcSlitherHeadSync msg) { head = msg; headTime = Time.time; }
        public override void OnSlitherBodySync(RpcSlitherBodySync msg)
        {
            body = msg;
            // Collects the ID of every non-player slither ever seen in a body sync, so the final
            // killer can be checked against this set.
            foreach (SlitherBodyInfo s in msg.slithers) if (s.id != Player) others.Add(s.id);
        }
        public override void OnBeanSpawned(RpcBeanSpawned msg) { spawned.AddRange(msg.beans); }
        public override void OnBeanDevoured(RpcBeanDevoured msg) { devoured.Add(msg); }
        public override void OnRpcKiller(RpcKiller msg) { killers.Add(msg); }

        public SlitherHeadInfo Mine
        {
            // Returns the player's entry in the latest head sync, or null if no sync has arrived
            // yet or the latest one does not include the player.
            get { if (head != null) foreach (SlitherHeadInfo s in head.slithers) if (s.id == Player) return s; return null; }
        }
    }

    Recorder m_Rec;
    GameNetManager m_Net;
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the original tables that
    /// Dispose restores.
    /// </summary>
    readonly List<RandNameInfo> m_Names = LocalResources.RandomNameTable;
    readonly IdBasedList<AISkinInfo> m_Skins = LocalResources.AISkinTable;

    public LocalServerTests()
    {
        LocalResources.RandomNameTable = new List<RandNameInfo> { new RandNameInfo { Name = "Bot" } };
        // There is one AI skin entry, with ID 1, and its only skin is 2, the same skin the player
        // uses.
        LocalResources.AISkinTable = new IdBasedList<AISkinInfo> { new AISkinInfo { Id = 1, SkinIDs = new[] { 2 } } };
        m_Net = new GameObject("GameNetManager").AddComponent<GameNetManager>();
        m_Rec = new GameObject("Recorder").AddComponent<Recorder>();
    }

    public override void Dispose()
    {
        // The recorder is destroyed before the net manager so that it stops receiving before its
        // sender goes away.
        Object.DestroyImmediate(m_Rec.gameObject);
        Object.DestroyImmediate(m_Net.gameObject);
        LocalResources.RandomNameTable = m_Names;
        LocalResources.AISkinTable = m_Skins;
        base.Dispose();
    }

    static void Cmd(LocalServerSP.Cmd cmd) { LocalServerSP.AddCmd(cmd); }

    /// <summary>
    /// Acceleration stays off so that the head keeps the normal speed that the movement check
    /// assumes.
    /// </summary>
    static void Steer(Vector2 dir) { Cmd(new LocalServerSP.SetSlitherPlayer { turnDir = dir, accelarating = false, playerID = Player }); }

    [Fact]
    public void PlayerMovesEatsAndDiesOnABody()
    {
        InGameSceneSP.SceneParams scene = new InGameSceneSP.SceneParams { radius = Radius, initialBeanCount = 300 };
        // The arena starts with no AI, so the movement and eating checks see only the player.
        LocalServerSP.Params server = new LocalServerSP.Params { aiCount = 0, aiRatio = new[] { new LocalServerSP.AIRatio { level1 = 1 } } };
        LocalServerSP.Start(scene, server, new AnimationCurve(new Keyframe(0.5f, 8), new Keyframe(3, 16)));
        try
        {
            // As CreatePlayerSlitherSP does through InGameSceneSP.CreatePlayer: in the center, heading right.
            Cmd(new LocalServerSP.CreatePlayer { initialScore = 10, playerID = Player, skinID = 2, firstInCenter = true });
            RunUntil(() => m_Rec.Mine != null);
            SlitherHeadInfo h0 = m_Rec.Mine;
            float t0 = m_Rec.headTime;
            // Created with firstInCenter, the head sits at the center's height and up to one unit
            // right of the center.
            Assert.InRange(h0.head.y, Radius - 0.02f, Radius + 0.02f);
            Assert.InRange(h0.head.x, Radius - 0.02f, Radius + 1f);
            // A speed of about 4 units per second along x is the normal speed when heading right.
            Assert.InRange(h0.speed.x, 3.9f, 4.1f);
            Assert.True(m_Rec.head.playerInfo.score >= 10f - 0.01f);

            // The head moves right at the normal speed.
            RunFor(0.5f);
            SlitherHeadInfo h1 = m_Rec.Mine;
            // The expected distance is 4 times the time between the two recorded syncs. For
            // example, 0.5 s gives 2 units, and the range below accepts 1.2 to 3.1.
            float moved = h1.head.x - h0.head.x, expected = 4f * (m_Rec.headTime - t0);
            Assert.InRange(h1.head.y, Radius - 0.02f, Radius + 0.02f);
            Assert.InRange(moved, expected * 0.6f, expected * 1.4f + 0.3f);

            // The beans around the player were spawned, inside the arena.
            Assert.True(m_Rec.spawned.Count > 50);
            foreach (BeanInfo b in m_Rec.spawned)
                Assert.True((b.pos - Vector2.one * Radius).magnitude <= Radius + 0.01f);

            // A bean placed 3 ahead (as GenerateBeansFromShapeSP does) is spawned, then devoured by the player.
            float score = m_Rec.head.playerInfo.score;
            Vector2 at = m_Rec.Mine.head + new Vector2(3f, 0f);
            Cmd(new LocalServerSP.GenerateBean { pos = at, val = 5f });
            BeanInfo bean = null;
            // A bean is matched to the generated one by being within 0.2 of the requested position
            // and having a value of 5.
            RunUntil(() => (bean = m_Rec.spawned.Find(b => (b.pos - at).magnitude < 0.2f && Mathf.Abs(b.value - 5f) < 0.01f)) != null);
            // In a devoured message, beanIDs and slitherIDs are parallel arrays, so the eater is
            // read at the bean's index. An entry with kill set is not counted as eating.
            RunUntil(() => m_Rec.devoured.Exists(d => !d.kill && System.Array.IndexOf(d.beanIDs, bean.id) >= 0
                && d.slitherIDs[System.Array.IndexOf(d.beanIDs, bean.id)] == Player));
            // The score, read before the bean was generated, must rise by at least the bean's
            // value of 5.
            RunUntil(() => m_Rec.head.playerInfo.score >= score + 5f - 0.01f, 2f);

            // With AI in the arena, the player heads for the middle of another slither's body until it dies there.
            Cmd(new LocalServerSP.AdjustSceneParams { initialBeanCount = 300, compensateBeanThreshold = 0.5f, aiCount = 3 });
            RunUntil(() =>
            {
                // A killer of 0 means the player died at the border. That is not the death this
                // test wants, so the list is cleared and the player is created again.
                if (m_Rec.killers.Exists(k => k.killer == 0))
                {
                    // Left the arena: respawn, as the respawn button does, and go on.
                    m_Rec.killers.Clear();
                    Cmd(new LocalServerSP.CreatePlayer { initialScore = 10, playerID = Player, skinID = 2 });
                }
                SlitherHeadInfo me = m_Rec.Mine;
                if (me != null && m_Rec.body != null)
                {
                    Vector2 target = Vector2.one * Radius;
                    foreach (SlitherBodyInfo s in m_Rec.body.slithers)
                        if (s.id != Player) { target = s.points[s.points.Length / 2]; break; }
                    Steer(target - me.head);
                }
                // Because border deaths were cleared above, the loop ends only when something
                // other than the border kills the player.
                return m_Rec.killers.Count > 0;
            }, 60f);
            // The killer must be one of the AI slithers recorded from body syncs.
            Assert.Contains(m_Rec.killers[0].killer, m_Rec.others);
        }
        finally
        {
            // Stopping in finally ends the server even when an assertion above has thrown.
            LocalServerSP.Stop();
        }
    }
}
