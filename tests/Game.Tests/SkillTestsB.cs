using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public partial class BattleTests
{
    // J15, the second half of the skills: Kureha's issen, Miroku's thunderbolt, Miyomi's chokurei and the sakura mochi,
    // each played by a chaser in a single-mode battle (the battle's helpers above), its pool built as the stage holds it.
    public class SkillTestsB
    {
        public SkillTestsB() => Engine.Reset();

        // Prefabs stay out of the scene: under an inactive holder they neither wake nor touch anything, their clones do.
        static T Held<T>(T prefab) where T : Component
        {
            var holder = GameObject.Find("Prefabs") ?? new GameObject("Prefabs");
            holder.SetActive(false);
            prefab.transform.SetParent(holder.transform, false);
            return prefab;
        }

        static BoxCollider Trigger(string name, Vector3 size)
        {
            var c = Part<BoxCollider>(name);
            c.isTrigger = true;
            c.size = size;
            return c;
        }

        // Kureha's pool: slashes whose blade and confusing edge are 3 m boxes, and the omens of 17 ground tiles.
        static void BuildKureha()
        {
            var blade = Trigger("hit", new Vector3(3, 2, 2)).gameObject.AddComponent<KurehaIssenEffectHitBox>();
            var edge = Trigger("confuse", new Vector3(3, 2, 2)).gameObject.AddComponent<KurehaIssenEffectHitBox>();
            var effect = Prefab<KurehaIssenEffect>("effect", ("hitBoxCollider", blade), ("confuseHitBoxCollider", edge));
            Set(effect, "effectObjs", new KurehaIssenParticleEffect[0]);
            var slash = Prefab<KurehaIssenManager>("KurehaIssen", ("kurehaIssenEffect", effect));
            slash.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var omen = Prefab<KurehaIssenOmen>("omen", ("KurehaIssenOmenGroundPrefab", Part<KurehaIssenOmenGround>("ground")));
            Set(omen, "particleSystems", new ParticleSystem[0]);
            var omens = Prefab<KurehaIseenOmenManager>("KurehaOmen", ("kurehaIssenOmenPrefab", omen));
            var store = new GameObject("KurehaIssenDataStore");
            store.SetActive(false);
            var ds = store.AddComponent<KurehaIssenDataStore>();
            Set(ds, "KurehaIssenPefab", Held(slash));
            Set(ds, "KurehaIseenOmenPrefabs", Held(omens));
            store.SetActive(true);
        }

        // Miroku's strikes (omen, a 3 m lightning, a 6 m slowing field) and the static ground they fall on, 1 m down.
        static void BuildMiroku()
        {
            var ground = new GameObject("Ground");
            ground.transform.position = new Vector3(0, -1.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
            ground.AddComponent<StageObjectAttribute>().type = StageObjectType.StaticCollider;
            var lightning = Trigger("lightning", new Vector3(3, 4, 3)).gameObject.AddComponent<MirokuThunderboltLightning>();
            Set(lightning, "lightningCollider", lightning.GetComponent<Collider>());
            Set(lightning, "particles", new System.Collections.Generic.List<ParticleSystem>());
            var field = Trigger("field", new Vector3(6, 4, 6)).gameObject.AddComponent<MirokuThunderboltField>();
            Set(field, "fieldCollider", field.GetComponent<Collider>());
            Set(field, "fieldAnimator", field.gameObject.AddComponent<Animator>());
            Set(field, "particles", new System.Collections.Generic.List<ParticleSystem>());
            var omen = Prefab<MirokuThunderboltOmen>("omen");
            Set(omen, "omenParticle", new System.Collections.Generic.List<ParticleSystem>());
            var bolt = Prefab<MirokuThunderbolt>("MirokuThunderbolt", ("thunderboltOmen", omen), ("thunderboltLightning", lightning), ("thunderboltField", field));
            bolt.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var store = new GameObject("MirokuThunderboltDataStore");
            store.SetActive(false);
            Set(store.AddComponent<MirokuThunderboltDataStore>(), "MirokuThunderboltPrefab", Held(bolt));
            store.SetActive(true);
        }

        // Miyomi's circles: a 3 m trigger on a moving body.
        static void BuildMiyomi()
        {
            var circle = Held(new GameObject("MiyomiCircle").transform).gameObject.AddComponent<MiyomiChokureiChaseObject>();
            var anim = Part<Animator>("anim");
            anim.transform.SetParent(circle.transform, false);
            Set(circle, "animator", anim);
            circle.gameObject.AddComponent<Rigidbody>();
            var col = circle.gameObject.AddComponent<BoxCollider>();
            col.isTrigger = true;
            col.size = new Vector3(3, 2, 3);
            var store = new GameObject("MiyomiChokureiDataStore").AddComponent<MiyomiChokureiDataStore>();
            Set(store, "circleObject", circle);
        }

        // The sakura mochi: a small thrown body whose hit trigger is 0.4 m, at its front.
        static void BuildSakuraMochi()
        {
            var hit = Trigger("hit", Vector3.one * 0.4f);
            hit.center = new Vector3(0, 0, 0.3f);
            var mochi = Prefab<ThrowSakuraMochi>("SakuraMochi", ("hitParticle", Part<ParticleSystem>("hitParticle")),
                ("hitCollider", hit), ("objCollider", Part<BoxCollider>("obj")));
            var model = new GameObject("model");
            model.transform.SetParent(mochi.transform, false);
            Set(mochi, "sakuraMochi", model);
            Set(mochi, "rigid", mochi.gameObject.AddComponent<Rigidbody>());
            Set(new GameObject("ThrowSakuraMochiDataStore").AddComponent<ThrowSakuraMochiDataStore>(), "throwSakuraMochiPrefab", Held(mochi));
        }

        // A battle where the client (entry 0, a chaser facing +z at z 50) holds the given skill with a full gauge, and the
        // runner of entry 1, a human standing still, is at z 50 + ahead.
        static Match Battle(System.Action pool, int skill, float ahead)
        {
            stageSkills = pool;
            var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1 }, x => x.Stores.SkillDataStore.SetSkill(0, skill, 1, 2, 1));
            var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
            units[0].Rigidbody.position = new Vector3(0, 0, 50);
            units[0].Rigidbody.rotation = Quaternion.identity;
            units[1].Rigidbody.position = new Vector3(0, 0, 50 + ahead);
            m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
            return m;
        }

        static void Use(Match m)
        {
            var input = SpecialPress();
            m.Stores.RuleJudgements.SkillJudgement.Use(0, input);
        }

        static float Stun(Match m, int entry) => ((ServerStunJudgement)m.Stores.RuleJudgements.Stun).StunTimeLeft(entry);

        // Kureha: the skill shows the omen over the user; the button let go, the unit fires and the slash, broadcast by
        // the server, runs 25 m ahead in 0.5 s: its blade downs the runner 10 m ahead, credited to the user, its edge
        // stuns it for the skill's effect time (2 s at level 1); then slash and omen end.
        [Fact]
        public void KurehaIssenSlashDownsRunnerAhead()
        {
            var m = Battle(BuildKureha, (int)CharacterConst.SkillID.KurehaIssen, 10f);
            int downedBy = -1;
            m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == 1) downedBy = killer; };
            var omen = UnityEngine.Object.FindObjectsOfType<KurehaIseenOmenManager>().Where(x => x.name.Contains("Clone")).ToArray();
            Assert.DoesNotContain(omen, x => x.IsActive);

            Use(m);
            var aiming = Assert.Single(omen, x => x.IsActive);
            Assert.Equal(0, aiming.ActPlayerEntryNumber);
            Engine.Run(2);
            var state = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(0).Player.StateBehaviour;
            Assert.Equal(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006FIRE, state.CurrentHash);
            var slash = Assert.Single(UnityEngine.Object.FindObjectsOfType<KurehaIssenEffectHitBox>(), x => x.name.StartsWith("hit") && x.gameObject.activeInHierarchy);
            RunUntil(() => downedBy >= 0, 30);
            Assert.Equal(0, downedBy);
            Assert.InRange(Stun(m, 1), 1.5f, 2.01f);
            Assert.True(slash.transform.position.z > 59f);
            Engine.Run(30);
            Assert.False(slash.gameObject.activeInHierarchy);
            Assert.False(aiming.IsActive);
        }

        // Miroku: four strikes fall 10, 20, 30 and 40 m ahead on the ground, 0.2 s apart; after the 1.25 s omen the first
        // lightning stuns the runner 10 m ahead for 3 s and its field slows it until the field ends 10 s after the strike.
        [Fact]
        public void MirokuThunderboltStunsAndSlowsRunnerAhead()
        {
            var m = Battle(BuildMiroku, (int)GameConstants.SkillType.QIN_MIROKULIGHTNING, 10f);
            var speed = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(1).SpeedRate;
            var bolts = UnityEngine.Object.FindObjectsOfType<MirokuThunderbolt>().Where(x => x.name.Contains("Clone")).ToArray();

            Use(m);
            Engine.Run(50);
            var used = bolts.Where(x => x.ActivatePlayerEntryNumber == 0).OrderBy(x => x.transform.position.z).ToArray();
            Assert.Equal(new[] { 60f, 70f, 80f, 90f }, used.Select(x => Mathf.Round(x.transform.position.z)));
            Assert.All(used, x => Assert.Equal(-1f, x.transform.position.y, 3));
            Assert.Equal(0f, Stun(m, 1));

            RunUntil(() => Stun(m, 1) > 0f, 60);
            Assert.InRange(Stun(m, 1), 2.9f, 3.01f);
            Engine.Run(2);
            Assert.Equal(0.85f, speed.Value, 3);
            Engine.Run(60 * 9);
            Assert.Equal(0.85f, speed.Value, 3);
            RunUntil(() => speed.Value == 1f, 60 * 2, paced: false);
            Assert.Equal(1f, speed.Value);
            Assert.Equal(-1, used[0].ActivatePlayerEntryNumber);
        }

        // Miyomi: a circle appears on each runner still up and chases it; after 3 s the runner inside is held for the
        // skill's effect time (5 s at level 1) and the circles are gone; the user's own team is left alone.
        [Fact]
        public void MiyomiChokureiCirclesHoldRunnersAfterThreeSeconds()
        {
            var m = Battle(BuildMiyomi, (int)GameConstants.SkillType.MiyomiChokurei, 5f);
            var pool = UnityEngine.Object.FindObjectOfType<MiyomiChokureiDataStore>().transform;
            var circles = Enumerable.Range(0, 20).Select(i => pool.GetChild(i).GetComponent<MiyomiChokureiChaseObject>()).ToArray();

            Use(m);
            Engine.Run(2);
            Assert.Equal(3, circles.Count(x => x.gameObject.activeSelf));
            var runner = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(1).Rigidbody;
            runner.position += new Vector3(1, 0, 0);
            Engine.Run(150);
            Assert.Equal(0f, Stun(m, 1));
            Assert.Contains(circles, x => x.gameObject.activeSelf && (x.transform.position - runner.position).magnitude < 1.5f);

            RunUntil(() => Stun(m, 1) > 0f, 60);
            Assert.InRange(Stun(m, 1), 4.9f, 5.01f);
            Assert.Equal(0f, Stun(m, 0));
            Engine.Run(60);
            Assert.DoesNotContain(circles, x => x.gameObject.activeSelf);
        }

        // Sakura mochi: thrown ahead at 15 m/s by the server's broadcast, it stops on the runner 5 m ahead and stuns it
        // for 1 s; the slot is freed a second later.
        [Fact]
        public void SakuraMochiStopsOnRunnerAndStunsIt()
        {
            var m = Battle(BuildSakuraMochi, (int)GameConstants.SkillType.TsubakiInvite, 5f);

            Use(m);
            Engine.Run(1);
            var mochi = Assert.Single(UnityEngine.Object.FindObjectsOfType<ThrowSakuraMochi>(), x => x.ActivatePlayerEntryNumber == 0);
            Assert.Equal(0f, Stun(m, 1));
            RunUntil(() => Stun(m, 1) > 0f, 40);
            Assert.InRange(Stun(m, 1), 0.9f, 1.01f);
            Engine.Run(2);
            float z = mochi.transform.position.z;
            Assert.InRange(z, 54f, 55.5f);
            Engine.Run(10);
            Assert.Equal(z, mochi.transform.position.z);
            Engine.Run(60);
            Assert.False(mochi.gameObject.activeSelf);
            Assert.Equal(-1, mochi.ActivatePlayerEntryNumber);
        }
    }

    // J16, the tower rules beside the key-per-tick and key-notification ones: each distinct path a rule id takes.
    public class TowerRuleTestsB
    {
        public TowerRuleTestsB() => Engine.Reset();

        static Match Floor(int floor)
        {
            MasterDataManager.LoadMasterData();
            MatchSelectTests.EnterTower(floor);
            return StartBattle();
        }

        // Floor 203: 23 caps the client's team key at half, which 54 (race mode) then fills; 54 also keeps two
        // players in play, counting in entry order, and puts the client's later friends out with their CPUs stopped;
        // 50 gives the runners (the other team) one down; 10 forbids the friends' skills; 51 speeds the friends up;
        // 52 sets the tower clock; 9 reports once the time left is below its rate.
        // Floor 204: 53 sets the client's key to half, 8 puts both keys' floor at 0.2, and 3 takes 0.02 off each second
        // down to that floor; 49 halves a human friend's key loss on a stun and 40 refills its dash gauge by half when it
        // gets up; 29 doubles the friends' key pickups, not their losses; 47 turns the stage's effect areas off for the
        // friends only.
        // Floor 205: 1 sets the other team's key; 5 reports when the roles are next ready after the client's team
        // filled its key.
        [Fact]
        public void TowerRulesApplyTheirEffects()
        {
            var m = Floor(203);
            var s = m.Stores;
            var units = s.BattlePlayerUnitRoot.BattlePlayerUnits;
            Assert.Equal(500, s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA));
            Assert.Equal(2, s.SakasamaDataStore.JoinPlayer);
            Assert.Equal(new[] { false, false, true, false, true, false }, units.Select(u => u.IsOutSide));
            Assert.False(s.SyncStageObjects.CpuManager.CpuAgents[2].CpuAgentBrain.IsEnable);
            Assert.True(s.SyncStageObjects.CpuManager.CpuAgents[3].CpuAgentBrain.IsEnable);
            Assert.Equal(1, s.BattleTeamStore.DownRemain);
            int played = 0;
            s.SkillDataStore.OnPlaySkill += (e, id) => played++;
            m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
            var input = SpecialPress();
            s.RuleJudgements.SkillJudgement.Use(0, input);
            s.RuleJudgements.SkillJudgement.Use(1, input);
            Assert.Equal(1, played);
            Assert.Equal(1.5f, units[0].SpeedRate.Value);
            Assert.Equal(1f, units[1].SpeedRate.Value);
            Assert.InRange(s.BattleTimerStore.TimeLeft, 55, 60);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, s.SakasamaDataStore.GetRuleStatus(6));
            RunUntil(() => s.BattleTimerStore.TimeLeft < 55, 60 * 5, paced: false);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.RESULTED, s.SakasamaDataStore.GetRuleStatus(6));

            Engine.Reset();
            m = Floor(204);
            s = m.Stores;
            var keys = s.MasterKeyStore;
            int own() => keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
            int time = s.BattleTimerStore.TimeLeft;
            Assert.Equal(500 - (180 - time) * 20, own());
            RunUntil(() => s.BattleTimerStore.TimeLeft == time - 1, 90);
            Assert.Equal(500 - (181 - time) * 20, own());
            RunUntil(() => s.BattleTimerStore.TimeLeft == 180 - 16, 60 * 20, paced: false);
            Assert.Equal(200, own());
            Assert.Equal(0, keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB));

            var stun = (ServerStunJudgement)s.RuleJudgements.Stun;
            var key = (PlayerKeyPowerStore)s.PlayerKeyPowerStore;
            key.ServerAddKeyPower(0, 300);
            key.ServerAddKeyPower(2, 300);
            key.ServerAddKeyPower(1, 300);
            Assert.Equal(new[] { 600, 300, 600 }, new[] { 0, 1, 2 }.Select(key.ServerGetKeyPower));
            stun.Stun(1, 0, 0.1f);
            stun.Stun(1, 2, 0.1f);
            Assert.Equal(550, key.ServerGetKeyPower(0));
            Assert.Equal(500, key.ServerGetKeyPower(2));
            var dash = s.RuleJudgements.DashGauge;
            Engine.Run(12);
            dash.ServerConsumeDashGauge(0, 60f);
            dash.ServerConsumeDashGauge(2, 60f);
            int before = dash.GaugeRate(0);
            stun.Stun(1, 0, 0.1f);
            stun.Stun(1, 2, 0.1f);
            Engine.Run(12);
            Assert.InRange(dash.GaugeRate(0), before + 50, before + 60);
            Assert.InRange(dash.GaugeRate(2), before, before + 10);

            var area = new GameObject("Area").AddComponent<StageEffectArea>();
            area.Id = 3;
            var areas = (StageEffectAreaDataStore)s.StageEffectAreaDataStore;
            areas.ServerEnter(0, area);
            areas.ServerEnter(1, area);
            Assert.Equal(-1, areas.EnteredArea(0));
            Assert.Equal(3, areas.EnteredArea(1));

            Engine.Reset();
            m = Floor(205);
            s = m.Stores;
            Assert.Equal(400, s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB));
            units = s.BattlePlayerUnitRoot.BattlePlayerUnits;
            ((ServerAttackJudgement)s.RuleJudgements.Attack).ServerAttack(units[0], (BattlePlayerUnit)units[1]);
            Engine.Run(3);
            m.GameMasterUseCase.OnServerDebugScore(1000, 400);
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, s.SakasamaDataStore.GetRuleStatus(1));
            foreach (var runner in new[] { 3, 5 })
            {
                ((ServerAttackJudgement)s.RuleJudgements.Attack).ServerAttack(units[0], (BattlePlayerUnit)units[runner]);
                Engine.Run(3);
            }
            Assert.Equal(ISakasamaDataStore.RULE_STATUS.RESULTED, s.SakasamaDataStore.GetRuleStatus(1));

            // Floor 206, the client's team running, at a fast charge point: 41 keeps a human friend from charging below
            // 0.05 x 1000 key, 46 doubles the friends' charge time, 42 keeps a stun from cancelling its charging.
            Engine.Reset();
            ChargePoint point = null;
            stageSkills = () => point = ChargeTests.BuildChargePoint();
            MatchSelectTests.EnterTower(206);
            m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0 }, null, GameConstants.Role.Hito);
            s = m.Stores;
            keys = s.MasterKeyStore;
            key = (PlayerKeyPowerStore)s.PlayerKeyPowerStore;
            var body = s.BattlePlayerUnitRoot.BattlePlayerUnit(0).Rigidbody;
            body.position = point.transform.position;
            Engine.Run(30);
            Assert.False(key.IsCharging(0));
            Assert.Equal(0, own());
            key.ServerAddKeyPower(0, 50);
            body.position = point.transform.position + new Vector3(0, 0, 10);
            Engine.Run(2);
            body.position = point.transform.position;
            Engine.Run(2);
            s.RuleJudgements.Stun.Stun(1, 0, 0.1f);
            int charged = own();
            float t0 = Time.time;
            RunUntil(() => Time.time - t0 >= 1f, 120, paced: false);
            Assert.True(key.IsCharging(0));
            Assert.InRange(own() - charged, 8, 11);
        }
    }
}
