using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// J15 skills, first half: Kagiko's fan, Jouka's slash, Ailes Maudites' areas, Botan's ghost and Chiamo's wings, each
// used by a player in a single-mode battle with its pool on the stage, as BattleTests sets the battle up.
public partial class BattleTests
{
    // The user (entry 0, a chaser) at z 50 facing +z, the runner (entry 1) at runnerZ; the user's skill fired with a full gauge.
    static Match StartSkillBattleA(int skillId, float runnerZ, out BattlePlayerUnit[] units)
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1 }, x => x.Stores.SkillDataStore.SetSkill(0, skillId, 1, 2, 1));
        units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits.Cast<BattlePlayerUnit>().ToArray();
        units[0].Rigidbody.position = new Vector3(0, 0, 50);
        units[1].Rigidbody.position = new Vector3(0, 0, runnerZ);
        return m;
    }

    static void FireSkillA(Match m)
    {
        m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
        var press = new NetworkingPlayerInput();
        press.IsButtonPress[3] = true;
        var input = new NetworkingSyncPlayerInput();
        input.netInputUpdate(press, GameMainPhaseDefine.Phase.Normal);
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
