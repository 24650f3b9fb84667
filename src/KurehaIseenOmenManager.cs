/*
 * Drives one KurehaIssen omen that follows a player while a skill charges. Init must run first,
 * because it makes the omen and subscribes to phase changes. Activate ties the omen to a player
 * and listens to that player's state changes, which fire, keep or cancel it. RenewParam, called
 * from outside, moves the omen to the player's current position and yaw until UnFollow or
 * Deactivate stops it. Given game phases force it off.
 */
using UnityEngine;
using ChaseGame;

public class KurehaIseenOmenManager : MonoBehaviour
{
    [SerializeField] KurehaIssenOmen kurehaIssenOmenPrefab = null;
    private KurehaIssenOmen kurehaIssenOmenObj = null;
    private IGameMainDataStores gameMainDataStores;
    
    //Player番号が入る．入っていない時は-1
    public int ActPlayerEntryNumber { get; set; } = NON_PLAYER;
    public bool IsActive { get; private set; } = false;
    private bool isFollowPlayerAngle = false;
    /// <summary>
    /// Records the phase subscription so OnDisable removes it just once.
    /// </summary>
    private bool isSetUp = false;
    /// <summary>
    /// Passed once to the omen in Init.
    /// </summary>
    private const float DISTANCE = 25f;
    /// <summary>
    /// Marks that no player owns the omen.
    /// </summary>
    public const int NON_PLAYER = -1;

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        ActPlayerEntryNumber = NON_PLAYER;
        gameMainDataStores.PhaseStore.OnChange += onChangePhase;
        isSetUp = true;
        kurehaIssenOmenObj = Instantiate(kurehaIssenOmenPrefab, this.transform);
        kurehaIssenOmenObj.Init(DISTANCE);
    }

    public void OnDisable()
    {
        if (isSetUp)
        {
            gameMainDataStores.PhaseStore.OnChange -= onChangePhase;
            isSetUp = false;
        }
    }

    public void Activate(int entryNum)
    {
        IsActive = true;
        isFollowPlayerAngle = true;
        ActPlayerEntryNumber = entryNum;
        var targetPlayer = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(ActPlayerEntryNumber);
        // Listened to until Deactivate removes it.
        targetPlayer.Player.StateBehaviour.OnChangeState += onChangeState;
        kurehaIssenOmenObj.Activate(targetPlayer.Rigidbody.position, targetPlayer.Rigidbody.transform.eulerAngles.y);
    }

    public void UnFollow()
    {
        // The omen stays active and still reacts to state changes; only position updates stop.
        isFollowPlayerAngle = false;
    }

    public void Deactivate(bool isForce = false)
    {
        if (IsActive)
        {
            // Unsubscribes only while active, so a second Deactivate does not touch the player.
            gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(ActPlayerEntryNumber).Player.StateBehaviour.OnChangeState -= onChangeState;
        }
        IsActive = false;
        isFollowPlayerAngle = false;
        ActPlayerEntryNumber = NON_PLAYER;
        kurehaIssenOmenObj.Deactivate(isForce);
    }
    public void RenewParam()
    {
        if (ActPlayerEntryNumber != NON_PLAYER && isFollowPlayerAngle)
        {
            if (gameMainDataStores != null && gameMainDataStores.BattlePlayerUnitRoot != null)
            {
                var units = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
                // Skips players whose entry number is outside the unit array.
                if (0 <= ActPlayerEntryNumber && ActPlayerEntryNumber < units.Length)
                {
                    var targetPos = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(ActPlayerEntryNumber).Rigidbody.transform;
                    kurehaIssenOmenObj?.renewPosition(targetPos.position, targetPos.eulerAngles.y);
                    kurehaIssenOmenObj?.RenewIntensity();
                }
            }
        }
    }

    private void onChangeState(int preHash, int nextHash)
    {
        // The fire state triggers the omen and keeps it active.
        if (nextHash == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006FIRE)
        {
            kurehaIssenOmenObj.Fire();
            return;
        }
        if (nextHash == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START)
        {
            return;
        }
        else if (nextHash == PlayerCharaStateKey.STATE_HASH_STUN)
        {
            // Stun, jump and sliding always cancel the omen with force.
            Deactivate(true);
            return;
        }
        else if (nextHash == PlayerCharaStateKey.STATE_HASH_JUMP
                 || nextHash == PlayerCharaStateKey.STATE_HASH_SLIDING)
        {
            Deactivate(true);
            return;
        }
        else if (preHash != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START)
        {
            // Reached for any other state: the first change out of the start state keeps the omen,
            // and any later change cancels it.
            Deactivate(true);
        }
    }

    private void onChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // Only these phases end the omen; other phases leave it alone.
        switch (toP)
        {
            case GameMainPhaseDefine.Phase.PREREAD:
            case GameMainPhaseDefine.Phase.RESULT:
            case GameMainPhaseDefine.Phase.AFTER:
            case GameMainPhaseDefine.Phase.BOSS_DEAD:
            case GameMainPhaseDefine.Phase.RETRY_UI:
                Deactivate(true);
                break;
        }
    }
}
