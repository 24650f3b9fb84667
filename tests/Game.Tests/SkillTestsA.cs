using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// J15 skills, first half: Kagiko's fan, Jouka's slash, Ailes Maudites' areas, Botan's ghost and Chiamo's wings, each
// used by a player in a single-mode battle with its pool on the stage, as BattleTests sets the battle up.
public partial class BattleTests
{
    // A single-mode battle with two human players: the user (entry 0, a chaser, with the skill) at z 50 facing +z, the runner (entry 1) at runnerZ.
    static Match StartSkillBattleA(int skillId, float runnerZ, out BattlePlayerUnit[] units)
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1 }, x => x.Stores.SkillDataStore.SetSkill(0, skillId, 1, 2, 1));
        units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits.Cast<BattlePlayerUnit>().ToArray();
        units[0].Rigidbody.position = new Vector3(0, 0, 50);
        units[1].Rigidbody.position = new Vector3(0, 0, runnerZ);
        return m;
    }

    // The special button pressed with a full gauge.
    static void FireSkillA(Match m)
    {
        m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
        var input = SpecialPress();
        m.Stores.RuleJudgements.SkillJudgement.Use(0, input);
    }

    static BoxCollider TriggerA(string name, float size)
    {
        var c = Part<BoxCollider>(name);
        c.isTrigger = true;
        c.size = Vector3.one * size;
        return c;
    }

    // Kagiko's pool: three fans of hit boxes, each box rising from the road under it.
    static void BuildKagikoAoE()
    {
        var road = new GameObject("Road");
        road.transform.position = new Vector3(0, -0.5f, 50);
        road.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        road.AddComponent<StageObjectAttribute>().type = StageObjectType.Road;
        var box = Prefab<KagikoAoESingleCollider>("KagikoBox", ("obstacle", Part<UnityEngine.AI.NavMeshObstacle>("obstacle")),
            ("hitBoxCollider", TriggerA("hitBox", 1f)), ("rootParticle", Part<ParticleSystem>("root")));
        var particles = typeof(KagikoAoESingleCollider).GetField("childParticleSystems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        particles.SetValue(box, System.Array.CreateInstance(particles.FieldType.GetElementType(), 0));
        box.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var aoe = new GameObject("KagikoAoE");
        aoe.SetActive(false);
        var c = aoe.AddComponent<KagikoAoE>();
        var impact = new GameObject("impact");
        impact.transform.SetParent(aoe.transform, false);
        Set(c, "impactParticleObj", impact);
        Set(c, "hitBoxPrefab", box);
        Set(c, "soundSouceTransform", aoe.transform);
        var store = new GameObject("KagikoAoEDataStore");
        store.SetActive(false);
        Set(store.AddComponent<KagikoAoEDataStore>(), "kagikoAoEPrefab", c);
        store.SetActive(true);
    }

    // J15 skills, area attacks: Kagiko's AoE fired by a chaser is broadcast and raised on every peer as a fan ahead of
    // it; its boxes rise row by row from the road and the runner they reach is downed, credited to the user; after
    // its life the fan is gone.
    [Fact]
    public void KagikoAoEFanDownsRunnerAhead()
    {
        BuildKagikoAoE();
        var m = StartSkillBattleA((int)GameConstants.SkillType.Kageko, 51.5f, out var units);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, t, _) => { if (t == 1) downedBy = killer; };
        FireSkillA(m);
        Engine.Run(1);
        var fan = Assert.Single(Object.FindObjectsOfType<KagikoAoE>(), a => a.ActivatePlayerEntryNumber == 0 && a.LeftTime > 0);
        Assert.Equal(new Vector3(0, 0, 50), fan.transform.position);
        RunUntil(() => downedBy >= 0, 60);
        Assert.Equal(0, downedBy);
        Assert.True(m.Stores.BattleTeamStore.Member(1).IsDown);
        Engine.Run(100);
        Assert.Equal(0f, fan.LeftTime);
        Assert.DoesNotContain(fan.GetComponentsInChildren<KagikoAoESingleCollider>(), b => b.transform.Find("hitBox").gameObject.activeSelf);
    }

    // Jouka's pool: six slashes, each a fan of amaryllis clusters whose hit boxes report to the slash.
    static void BuildJoukaSlash()
    {
        var cluster = Prefab<JoukaClusterAmaryllis>("Amaryllis", ("effectClusterAmaryllis", Part<ParticleSystem>("effect")), ("hitCollider", TriggerA("hit", 1.5f)));
        var slash = Prefab<JoukaSlash>("JoukaSlash", ("rangeAnimator", Part<Animator>("range")), ("effectAccumlateAnimator", Part<Animator>("accumulate")));
        Set(slash, "effectClusterAmaryllis", cluster);
        slash.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var store = new GameObject("JoukaSlashDataStore");
        store.SetActive(false);
        Set(store.AddComponent<JoukaSlashDataStore>(), "JoukaSlashPrefab", slash);
        store.SetActive(true);
    }

    // Jouka's slash: released at once it cuts its smallest fan ahead of the user, broadcast to every peer; the clusters'
    // hit boxes down the runner in reach, credited to the user, and the slash is free again after its cut.
    [Fact]
    public void JoukaSlashDownsRunnerAhead()
    {
        BuildJoukaSlash();
        var m = StartSkillBattleA((int)CharacterConst.SkillID.JoukaSlash, 52f, out var units);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, t, _) => { if (t == 1) downedBy = killer; };
        FireSkillA(m);
        Engine.Run(2);
        var slash = Assert.Single(Object.FindObjectsOfType<JoukaSlash>(), s => s.name.Contains("Clone") && s.ActivatePlayerEntryNumber == 0);
        Assert.Equal(new Vector3(0, 0, 50), slash.transform.position);
        RunUntil(() => downedBy >= 0, 30);
        Assert.Equal(0, downedBy);
        Engine.Run(40);
        Assert.Equal(-1, slash.ActivatePlayerEntryNumber);
        Assert.Equal(-1, slash.activeSkillId);
    }
}

public partial class BattleTests
{
    // A pool whose prefab is an area root on a kinematic body with a 3 m trigger child, far from the battle.
    static void BuildFollowAreaA<TStore, TArea>(string poolField, params (string field, Component value)[] parts) where TStore : MonoBehaviour where TArea : Component
    {
        var area = Prefab<TArea>(typeof(TArea).Name, parts.Append(("hitCollider", (Component)TriggerA("hit", 3f))).ToArray());
        area.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        area.transform.position = new Vector3(0, -100, 0);
        var store = new GameObject(typeof(TStore).Name);
        store.SetActive(false);
        Set(store.AddComponent<TStore>(), poolField, area);
        store.SetActive(true);
    }

    // Ailes Maudites: its area follows the user and downs a runner entering it, credited to the user, unless a stage
    // obstacle (layer 9) stands between them; after its time the area is gone.
    [Fact]
    public void AilesMauditesAreaFollowsUserAndDownsRunnerInSight()
    {
        BuildFollowAreaA<AilesMauditesDataStore, AilesMauditesHitCollider>("ailesMauditasPrefabs");
        var wall = new GameObject("Wall") { layer = 9 };
        wall.transform.position = new Vector3(0, 0, 54.5f);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 2, 0.2f);
        var m = StartSkillBattleA((int)CharacterConst.SkillID.AilesMaudites, 60f, out var units);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, t, _) => { if (t == 1) downedBy = killer; };
        FireSkillA(m);
        Engine.Run(1);
        var area = Assert.Single(Object.FindObjectsOfType<AilesMauditesHitCollider>(), a => a.ActivatePlayerEntryNumber == 0);
        units[0].Rigidbody.position = new Vector3(0, 0, 53.5f);
        Engine.Run(1);
        Assert.Equal(new Vector3(0, 0, 53.5f), area.transform.position);

        units[1].Rigidbody.position = new Vector3(0, 0, 55f);
        Engine.Run(10);
        Assert.Equal(-1, downedBy);
        units[1].Rigidbody.position = new Vector3(0, 0, 60f);
        Engine.Run(2);
        wall.SetActive(false);
        units[1].Rigidbody.position = new Vector3(0, 0, 55f);
        RunUntil(() => downedBy >= 0, 10);
        Assert.Equal(0, downedBy);
        RunUntil(() => area.ActivatePlayerEntryNumber < 0, 60 * 6);
        Assert.False(area.transform.Find("hit").gameObject.activeSelf);
    }

    // Botan's ghost: it follows its user and stuns a runner touching it for the skill's effect time, taking key power;
    // after its time it no longer reaches anyone.
    [Fact]
    public void BotanGhostStunsRunnerTouchingIt()
    {
        BuildFollowAreaA<BotanEquipGhostDataStore, BotanEquipGhostEffect>("botanEquipGhostEffectPrefab", ("animator", Part<Animator>("animator")));
        var m = StartSkillBattleA((int)CharacterConst.SkillID.BotanEquipGhost, 60f, out var units);
        var stun = (ServerStunJudgement)m.Stores.RuleJudgements.Stun;
        FireSkillA(m);
        Engine.Run(1);
        var ghost = Assert.Single(Object.FindObjectsOfType<BotanEquipGhostEffect>(), a => a.ActivatePlayerEntryNumber == 0);
        units[0].Rigidbody.position = new Vector3(0, 0, 55f);
        Engine.Run(1);
        Assert.Equal(new Vector3(0, 0, 55f), ghost.transform.position);
        Assert.Equal(0f, stun.StunTimeLeft(1));

        units[1].Rigidbody.position = new Vector3(0, 0, 56f);
        Engine.Run(2);
        Assert.InRange(stun.StunTimeLeft(1), 0.9f, 1f);
        RunUntil(() => ghost.ActivatePlayerEntryNumber < 0, 60 * 6);
        Assert.False(ghost.transform.Find("hit").gameObject.activeSelf);
    }

    // Chiamo's heaven wings: the area lands on the user and drains the dash gauge of the other team's players in it;
    // after the skill's effect time (3 s at level 1) it closes, reporting the players still inside as gone.
    [Fact]
    public void ChiamoWingsDrainRunnersDashGaugeThenClose()
    {
        BuildFollowAreaA<ChiamoHeavenWingsDataStore, ChiamoHeavenWingsEffectArea>("chiamoHeavenWingsEffectPrefab",
            ("activateEffect", Part<ParticleSystem>("activate")), ("areaEffect", Part<ParticleSystem>("area")), ("landingEffect", Part<ParticleSystem>("landing")));
        var m = StartSkillBattleA((int)CharacterConst.SkillID.ChiamoHeavenWings, 51f, out var units);
        var dash = m.Stores.RuleJudgements.DashGauge;
        Assert.Equal(100, dash.GaugeRate(1));
        int exited = -1;
        foreach (var a in ((ChiamoHeavenWingsDataStore)m.Stores.SyncStageObjects.ChiamoHeavenWingsDataStore).ChiamoHeavenWingsEffects)
            a.OnTriggerExitPlayer += (_, col) => exited = col.GetComponentInParent<BattlePlayerUnit>().EntryNumber;
        FireSkillA(m);
        Engine.Run(2);
        var area = Assert.Single(Object.FindObjectsOfType<ChiamoHeavenWingsEffectArea>(), a => a.ActivatePlayerEntryNumber == 0);
        Assert.Equal(new Vector3(0, 0, 50), area.transform.position);
        Assert.InRange(dash.GaugeRate(1), 0, 5);
        Assert.Equal(100, dash.GaugeRate(0));

        Engine.Run(170);
        Assert.Equal(0, area.ActivatePlayerEntryNumber);
        RunUntil(() => area.ActivatePlayerEntryNumber < 0, 30);
        Assert.False(area.transform.Find("hit").gameObject.activeSelf);
        Assert.Equal(1, exited);
    }
}
