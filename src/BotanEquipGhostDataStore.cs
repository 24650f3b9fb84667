/*
 * Keeps a pool of three ghost effects under this object and drives them from the skill play event.
 * Init creates the effects, forwards each one's player-trigger event to OnTriggerEnteredPlayer and
 * subscribes to OnPlaySkill; OnDisable unsubscribes. When a player with a rigidbody plays the
 * BotanEquipGhost skill, the next effect in the pool is activated. A coroutine then deactivates
 * that player's effect after ServerSkillJudgement.FollowAreaTime.
 */
using ChaseGame;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implementation of IBotanEquipGhostDataStore
/// </summary>
public class BotanEquipGhostDataStore : MonoBehaviour, IBotanEquipGhostDataStore, IDisposable
{
    [SerializeField]
    private BotanEquipGhostEffect botanEquipGhostEffectPrefab;
    private BotanEquipGhostEffect[] botanEquipGhostEffects;
    private IGameMainDataStores gameMainDataStores;
    private ISkillDataStore skillDataStore;

    /// <summary>
    /// Prefabから生成したボタンイクエップのインデックス
    /// </summary>
    private int currentIndex = 0;

    public Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }

    /// <summary>
    /// ボタンエップの初期化
    /// </summary>
    /// <param name="iGMDS"></param>
    public void Init(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        int effectNum = 3; // ボタンエップ生成数、一つ前の効果期間と次の効果期間が被っても3つあれば十分
        botanEquipGhostEffects = new BotanEquipGhostEffect[effectNum];
        for (int i = 0; i < botanEquipGhostEffects.Length; i++)
        {
            var effect = Instantiate(this.botanEquipGhostEffectPrefab, this.transform);
            botanEquipGhostEffects[i] = effect;
            // Each effect is put in its ended state with its collider off, so no slot reports
            // touches until Activate.
            this.deactivateEffect(i);
            botanEquipGhostEffects[i].Init(gameMainDataStores);
            botanEquipGhostEffects[i].OnTriggerEnteredPlayer += (ghost, col) =>
            {
                // The lambda reads OnTriggerEnteredPlayer each time a trigger fires, so handlers
                // assigned after Init still receive it.
                OnTriggerEnteredPlayer?.Invoke(ghost, col);
            };
        }
        // Every peer hears the skill played (a client from the skill sync) and shows the ghost following the caster;
        // what it touches is judged on the server.
        skillDataStore = iGMDS.SkillDataStore;
        skillDataStore.OnPlaySkill += onPlaySkill;
    }

    private void OnDisable()
    {
        if (skillDataStore != null) skillDataStore.OnPlaySkill -= onPlaySkill;
    }

    private void onPlaySkill(int actEntryNumber, int skillId)
    {
        // Other skills, and casters without a unit or rigidbody, are ignored; these checks keep
        // Activate from reading a missing rigidbody.
        if (skillId != (int)CharacterConst.SkillID.BotanEquipGhost || gameMainDataStores.BattlePlayerUnitRoot?.BattlePlayerUnit(actEntryNumber)?.Rigidbody == null) return;
        Activate(actEntryNumber);
        StartCoroutine(ServerSkillJudgement.deactivateAfter(ServerSkillJudgement.FollowAreaTime, () => Deactivate(actEntryNumber)));
    }

    /// <summary>
    /// Prefabを破棄
    /// </summary>
    public void Dispose()
    {
        this.gameMainDataStores = null;
        this.botanEquipGhostEffectPrefab = null;
        this.botanEquipGhostEffects = null;
        this.OnTriggerEnteredPlayer = null;
    }

    /// <summary>
    /// ボタンエップを有効化する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    public void Activate(int actEntryNumber)
    {
        Debug.Log($"{this.GetType()} activate {actEntryNumber}");
        // The index advances before use, so the first activation takes slot 1, then 2, then 0; a
        // fourth overlapping activation reuses the slot taken three activations earlier.
        currentIndex = (currentIndex + 1) % botanEquipGhostEffects.Length;
        botanEquipGhostEffects[currentIndex].Activate(actEntryNumber);
    }

    /// <summary>
    /// entryNumberに対応するボタンエップを無効化する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    public void Deactivate(int actEntryNumber)
    {
        Debug.Log($"{this.GetType()} deactivate {actEntryNumber}");
        // Ends the first effect in array order that this player owns; a player with no active
        // effect changes nothing.
        botanEquipGhostEffects.FirstOrDefault(x => x.ActivatePlayerEntryNumber == actEntryNumber)?.Deactivate();
    }

    private void deactivateEffect(int index)
    {
        botanEquipGhostEffects[index].Deactivate();
    }
}
