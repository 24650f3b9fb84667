using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using MLAPI.Serialization;
using MLAPI.Serialization.Pooled;

using ChaseGame;
using static ChaseGame.GameConstants;
using ChaseGame.UserData;
using Win10actLog;

// クレハの一閃スキル　データストア
public class KurehaIssenDataStore : MonoBehaviour, IKurehaIssenDataStore
{
    /// <summary>
    /// Three slash managers and three omen markers are created in OnEnable; a slash index sent over
    /// the network must stay below that count.
    /// </summary>
    [SerializeField]
    private KurehaIssenManager KurehaIssenPefab = default;
    private IKurehaIssenManager[] KurehaIssenObjs;
    private List<IKurehaIssenManager> activeSkillList;
    private List<IKurehaIssenManager> deactiveSkillList;
    private int skillIndex = 0;
    private float[] effectParamTable;
    public int ActPlayerEntryNumber { get; private set; }

    [SerializeField]
    private KurehaIseenOmenManager KurehaIseenOmenPrefabs = default;
    private KurehaIseenOmenManager[] kurehaIseenOmenObjs;

    public Action<IKurehaIssenManager, Collider, SkillEffectType> OnTriggerEnteredPlayer { get; set; }
    private NetworkingEventHub eventHub;
    private NetworkingModulesControlEvent netControlEvent;
    private IGameMainDataStores gameMainDataStores;
    private bool isGetEventHub = false;

    private void OnEnable()
    {
        // Pool size for both slash objects and omens; a fourth slash in flight reuses the oldest
        // slot and restarts it.
        const int MAX_INSTANCE_COUNT = 3;
        this.KurehaIssenObjs = new IKurehaIssenManager[MAX_INSTANCE_COUNT];
        this.activeSkillList = new List<IKurehaIssenManager>(MAX_INSTANCE_COUNT);
        this.deactiveSkillList = new List<IKurehaIssenManager>(MAX_INSTANCE_COUNT);

        for (int i = 0; i < this.KurehaIssenObjs.Length; i++)
        {
            KurehaIssenManager manager = Instantiate(this.KurehaIssenPefab, this.transform);
            manager.Init();
            manager.OnTriggerEnteredPlayer += (aoe, col, effect) => {
                this.OnTriggerEnteredPlayer?.Invoke(aoe, col, effect);
            };
            this.KurehaIssenObjs[i] = manager;
        }

        this.kurehaIseenOmenObjs = new KurehaIseenOmenManager[MAX_INSTANCE_COUNT];
        for (int i = 0; i < this.kurehaIseenOmenObjs.Length; i++)
        {
            KurehaIseenOmenManager manager = Instantiate(this.KurehaIseenOmenPrefabs, this.transform);
            this.kurehaIseenOmenObjs[i] = manager;
        }
    }

    private void OnDisable() {
        if (this.isGetEventHub) {
            var skill = this.gameMainDataStores.SkillDataStore;
            skill.OnPlaySkill -= this.OnPlaySkill;

            var event2 = this.eventHub.NetworkingModulesPresenterEventHub;
            event2.OnClientRecvStream -= this.ReceiveServerData;
        }
    }

    // 初期化処理
    public void Init(IGameMainDataStores iGMDS, ISkillDataStore iSDS) {
        this.gameMainDataStores = iGMDS;
        iSDS.OnPlaySkill += this.OnPlaySkill;

        for (int i = 0; i < this.kurehaIseenOmenObjs.Length; i++)
        {
            this.kurehaIseenOmenObjs[i].Init(iGMDS);
        }

        // Without an event hub the store never hears server data and Activate cannot send, so only
        // the local omen path works.
        eventHub = FindObjectOfType<NetworkingEventHub>();
        if (eventHub != null)
        {
            netControlEvent = eventHub.NetworkingModulesControlEventHub;

            var netPresenterEvent = eventHub.NetworkingModulesPresenterEventHub;
            netPresenterEvent.OnClientRecvStream += ReceiveServerData;

            this.isGetEventHub = true;
        }
    }

    public void Activate(int level, int actEntryNumber, Rigidbody rigidbody)
    {
        using (var buffer = PooledNetworkBuffer.Get())
        {
            using (var writer = PooledNetworkWriter.Get(buffer))
            {
                // Slot advances before writing, so the first slash uses slot 1, then 2, then 0
                // (with three slots).
                this.skillIndex = (this.skillIndex + 1) % KurehaIssenObjs.Length;
                // Write order must match receiveActivateSkillData exactly: level, entry number,
                // slot, position, forward.
                writer.WriteInt32(level);
                writer.WriteInt32(actEntryNumber);
                writer.WriteInt32(skillIndex);
                writer.WriteVector3(rigidbody.position);
                writer.WriteVector3(rigidbody.transform.forward);
            }

            // The buffer is returned to the pool when the using block ends, so the send must
            // finish inside it.
            netControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.StreamData1, buffer);
        }
    }

    // 送受信データ処理
    public void ReceiveServerData(NetworkingModulesControlEvent.ServerSendStreamCommand command, System.IO.Stream stream)
    {
        // Other stream commands share this callback and are ignored here.
        if (command == NetworkingModulesControlEvent.ServerSendStreamCommand.StreamData1)
        {
            Debug.Log(string.Format("{0} command {1} {2} {3}", this.GetType(), command, stream.Position, stream.Length));
            this.receiveActivateSkillData(stream);
        }
    }

    // 送受信データ処理
    private void receiveActivateSkillData(System.IO.Stream stream)
    {
        using (var reader = PooledNetworkReader.Get(stream))
        {
            int level = reader.ReadInt32();
            int actEntryNumber = reader.ReadInt32();
            int id = reader.ReadInt32();
            Vector3 position = reader.ReadVector3();
            Vector3 direction = reader.ReadVector3();
            Debug.Log(string.Format("{0} {1} {2}", this.GetType(), id, position));
            this.activateEffect(id, actEntryNumber, level, position, direction);
        }
    }

    // エフェクト起動
    private void activateEffect(int id, int actEntryNumber, int level, Vector3 position, Vector3 direction)
    {
        // The slot comes straight from the stream and indexes the array unchecked; a value of
        // three or more throws.
        IKurehaIssenManager skillObj = this.KurehaIssenObjs[id];
        skillObj.Activate(id, actEntryNumber, position, direction);
        // The caster's omen stops following once the slash starts, so it stays where the slash was
        // aimed.
        this.kurehaIseenOmenObjs.FirstOrDefault(x => x.ActPlayerEntryNumber == actEntryNumber)?.UnFollow();

        // A slot re-used while still in the list stays in it once.
        if (!this.activeSkillList.Contains(skillObj)) this.activeSkillList.Add(skillObj);
    }

    // エフェクト停止
    private void deactivateEffect(int id)
    {
        IKurehaIssenManager skillObj = this.KurehaIssenObjs[id];

        var skill = this.kurehaIseenOmenObjs.FirstOrDefault(x => x.ActPlayerEntryNumber == skillObj.ActEntryNumber);
        skill?.UnFollow();

        // An omen that has not fired is kept by Deactivate unless forced, so only fired omens hide
        // here.
        skill?.Deactivate();
        skillObj.Deactivate();

        this.activeSkillList.Remove(skillObj);
    }

    // エフェクト掃除
    private void eraseUnnecessaryEffect() {
        // Expired slashes are collected in LateUpdate and removed here, so neither list changes
        // while it is iterated.
        foreach (var skill in this.deactiveSkillList) {
            this.deactivateEffect(skill.Id);
            this.activeSkillList.Remove(skill);
        }
        this.deactiveSkillList.Clear();
    }

    private void Update() {
        this.eraseUnnecessaryEffect();

        foreach (var skill in this.kurehaIseenOmenObjs)
        {
            skill.RenewParam();
        }
    }

    private void LateUpdate()
    {
        // PastTime clamps at zero, so an expired slash stays in the list until the next Update
        // removes it.
        foreach (var skill in this.activeSkillList)
        {
            float left = skill.PastTime(Time.deltaTime);
            if (left <= 0)
            {
                this.deactiveSkillList.Add(skill);
            }
        }
    }

    private void OnPlaySkill(int actEntryNumber, int skillId)
    {
        // Only skill id 11 starts the slash warning; other skills reaching this event are ignored.
        const int SKILL_ID = 11;
        if (skillId != SKILL_ID)
        {
            return;
        }

        // Only a free omen, whose entry number is -1, is taken; with all three busy the skill
        // shows no warning.
        var skill = this.kurehaIseenOmenObjs.FirstOrDefault(x => x.ActPlayerEntryNumber == -1);
        if (skill != null)
        {
            skill.Activate(actEntryNumber);
        }
    }
}
