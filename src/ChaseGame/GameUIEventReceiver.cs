/*
 * Subscribes private handlers to every event of one IGameUIEvent source and turns each call into
 * plain public state. That state covers the timer, two team scores and check-point counts, the
 * local role and downs left, the latest banner text, the win and settle results, a minimap
 * visibility map per entry, an effect alpha and a text log. SetEvent detaches any earlier source
 * before attaching the new one, and Unset mirrors its subscriptions one for one, so only one
 * source is attached at a time. Readers poll the properties, and for shared values such as Banner,
 * Role and DownRemain the event that fired last decides.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    // Holds the battle HUD state that the game UI events report. The presenter raises most of these
    // events without a null check, so the HUD listens to each of them.
    public class GameUIEventReceiver : MonoBehaviour
    {
        /// <summary>
        /// The one source currently subscribed to. It is null before the first SetEvent and after
        /// Unset, which lets Unset return early.
        /// </summary>
        private IGameUIEvent gameUIEvent;

        public int TimeLeft { get; private set; }
        /// <summary>
        /// Fixed at two slots, indexed by team. onScoreChange drops any team outside 0 and 1
        /// instead of growing the array.
        /// </summary>
        public int[] Scores { get; } = new int[2];
        public GameConstants.Role Role { get; private set; }
        /// <summary>
        /// True from onChangeRoleStart until onChangeRoleFinished. OnChangeRole and OnChangeRoleEnd
        /// update Role but leave this flag alone.
        /// </summary>
        public bool IsRoleChanging { get; private set; }
        public int DownRemain { get; private set; }
        /// <summary>
        /// Start countdowns, role-change countdowns, downs, overtime failure and role-change start
        /// all overwrite it, and nothing in this class clears it.
        /// </summary>
        public string Banner { get; private set; }
        /// <summary>
        /// Stays null until the goal cut scene reports a win type, and EndWinType stays null until
        /// OnGameEnd, so null means that event has not arrived yet.
        /// </summary>
        public GameConstants.WINTYPE? GoalWinType { get; private set; }
        public GameConstants.WINTYPE? EndWinType { get; private set; }
        public GameConstants.SETTLETYPE EndSettleType { get; private set; }
        /// <summary>
        /// Uses the same two slots and bounds check as Scores, and is written by
        /// onCheckPointChanged.
        /// </summary>
        public int[] CheckPoints { get; } = new int[2];
        /// <summary>
        /// Zero by default. It is set to 1 when the effect starts and 0 when it ends, and in
        /// between it takes any value passed to SetSadakoEffectAlpha without clamping.
        /// </summary>
        public float SadakoAlpha { get; private set; }
        /// <summary>
        /// Receives lines from the initialization, check-point balloon, skill cut-in and
        /// special-effect handlers, and entries are only ever added here.
        /// </summary>
        public List<string> Log { get; } = new List<string>();

        /// <summary>
        /// Keyed by entry number. onInitPlayerMiniMap adds an entry as visible, and
        /// onSetPlayerMiniMapIconVisible overwrites it even for entries that were never
        /// initialized.
        /// </summary>
        private readonly Dictionary<int, bool> miniMapVisible = new Dictionary<int, bool>();
        /// <summary>
        /// An entry number that was never reported reads as hidden, so a lookup returns false
        /// instead of throwing.
        /// </summary>
        public bool IsMiniMapIconVisible(int entryNumber) => miniMapVisible.TryGetValue(entryNumber, out var v) && v;

        /// <summary>
        /// uiEvent must not be null: the old source would already be detached when the first +=
        /// throws NullReferenceException.
        /// </summary>
        public void SetEvent(IGameUIEvent uiEvent)
        {
            // Detaching first keeps handlers from being added twice when SetEvent gets the same
            // source again, and stops an old source from still writing into this state.
            Unset();
            gameUIEvent = uiEvent;
            gameUIEvent.OnTimerChange += onTimerChange;
            gameUIEvent.OnScoreChange += onScoreChange;
            gameUIEvent.InitializeCharacters += onInitializeCharacters;
            gameUIEvent.InitializeMyPlayerDetail += onInitializeMyPlayerDetail;
            gameUIEvent.InitStageStatus += onInitStageStatus;
            gameUIEvent.InitChargePointMiniMap += onInitChargePointMiniMap;
            gameUIEvent.InitPlayerMiniMap += onInitPlayerMiniMap;
            gameUIEvent.SetPlayerMiniMapIconVisible += onSetPlayerMiniMapIconVisible;
            gameUIEvent.SetPlayerPositionMiniMap += onSetPlayerPositionMiniMap;
            gameUIEvent.OnChangeRoleStart += onChangeRoleStart;
            gameUIEvent.OnChangeRole += onChangeRole;
            gameUIEvent.OnChangeRoleEnd += onChangeRoleEnd;
            gameUIEvent.OnChangeRoleFinished += onChangeRoleFinished;
            gameUIEvent.OnCheckPointChanged += onCheckPointChanged;
            gameUIEvent.PlayCheckPointBalloon += onPlayCheckPointBalloon;
            gameUIEvent.OnDown += onDown;
            gameUIEvent.OnGekihaOwn += onGekihaOwn;
            gameUIEvent.OnGekihaOther += onGekihaOther;
            gameUIEvent.OnGameStartReady += onGameStartReady;
            gameUIEvent.OnGameStartGo += onGameStartGo;
            gameUIEvent.OnFailedOverTime += onFailedOverTime;
            gameUIEvent.OnRoleChangeStartReady += onRoleChangeStartReady;
            gameUIEvent.OnRoleChangeStartGo += onRoleChangeStartGo;
            gameUIEvent.OnGoalCutScene += onGoalCutScene;
            gameUIEvent.OnGameEnd += onGameEnd;
            gameUIEvent.PlaySkillCutIn += onPlaySkillCutIn;
            gameUIEvent.OnPlayerSpecialEffect += onPlayerSpecialEffect;
            gameUIEvent.OnStartSadakoEffect += onStartSadakoEffect;
            gameUIEvent.OnEndSadakoEffect += onEndSadakoEffect;
            gameUIEvent.SetSadakoEffectAlpha += onSetSadakoEffectAlpha;
        }

        private void onTimerChange(int time) => TimeLeft = time;

        private void onScoreChange(int team, int score)
        {
            // Example: team 1 with score 30 sets Scores[1] to 30, while team 2 or -1 is ignored
            // without an error.
            if (0 <= team && team < Scores.Length) Scores[team] = score;
        }

        /// <summary>
        /// Logs only the entry number, character id, name and title name; a null title leaves the
        /// title part empty.
        /// </summary>
        private void onInitializeCharacters(int uiId, int entryNumber, int charaId, string name, ShogoParam title, GameConstants.Role role, int downRemain) =>
            Log.Add($"character {entryNumber} {charaId} {name} {title?.name}");
        private void onInitializeMyPlayerDetail(int uSkill, int cSkill, string uName, string cName, string uInfo, string cInfo, List<int> chatPublic, List<int> chatPrivate) =>
            Log.Add($"skills {uName}/{cName}");
        private void onInitStageStatus(float size, Vector3 center) => Log.Add($"stage {size} {center}");
        private void onInitChargePointMiniMap(Transform t) => Log.Add($"charge point {t?.name}");
        /// <summary>
        /// Initialization always marks the entry visible and replaces any visibility set earlier
        /// for that entry number.
        /// </summary>
        private void onInitPlayerMiniMap(Transform t, bool friend, bool self, int entryNumber) => miniMapVisible[entryNumber] = true;
        private void onSetPlayerMiniMapIconVisible(int entryNumber, bool visible) => miniMapVisible[entryNumber] = visible;
        private void onSetPlayerPositionMiniMap(int entryNumber, Transform body, Transform camera) { }
        /// <summary>
        /// Sets only the flag and the banner, so Role keeps its old value until OnChangeRole or a
        /// later role event.
        /// </summary>
        private void onChangeRoleStart(GameConstants.Role role) { IsRoleChanging = true; Banner = $"role change {role}"; }
        /// <summary>
        /// Both this handler and onDown write DownRemain, so whichever is called later wins.
        /// </summary>
        private void onChangeRole(GameConstants.Role role, int downRemain) { Role = role; DownRemain = downRemain; }
        private void onChangeRoleEnd(GameConstants.Role role) => Role = role;
        /// <summary>
        /// Closes the window opened by onChangeRoleStart; if Start never fired, this still writes
        /// Role and clears a flag that was already false.
        /// </summary>
        private void onChangeRoleFinished(GameConstants.Role role) { Role = role; IsRoleChanging = false; }
        private void onCheckPointChanged(int team, int count)
        {
            if (0 <= team && team < CheckPoints.Length) CheckPoints[team] = count;
        }
        private void onPlayCheckPointBalloon(int id) => Log.Add($"check point {id}");
        private void onDown(int downRemain) => DownRemain = downRemain;
        private void onGekihaOwn(int entryNumber, string name, int charaId) => Banner = $"down {name}";
        private void onGekihaOther(bool friend, int killer, int killerChara, string killerName, int target, int targetChara, string targetName, int skill) =>
            Banner = $"{killerName} downs {targetName}";
        private void onGameStartReady() => Banner = "READY";
        private void onGameStartGo() => Banner = "GO";
        private void onFailedOverTime(GameConstants.Role role) => Banner = $"overtime failed {role}";
        /// <summary>
        /// The role-change countdown writes the same READY and GO text as the game start, so Banner
        /// alone cannot tell the two countdowns apart.
        /// </summary>
        private void onRoleChangeStartReady(GameConstants.Role role) => Banner = "READY";
        private void onRoleChangeStartGo(GameConstants.Role role) => Banner = "GO";
        private void onGoalCutScene(GameConstants.WINTYPE wt) => GoalWinType = wt;
        /// <summary>
        /// Stores both results together, while GoalWinType is written separately by onGoalCutScene
        /// and may still be null here.
        /// </summary>
        private void onGameEnd(GameConstants.WINTYPE wt, GameConstants.SETTLETYPE st) { EndWinType = wt; EndSettleType = st; }
        private void onPlaySkillCutIn(int entryNumber, string name, int charaId, bool friend, bool self, int skillId) => Log.Add($"skill {name} {skillId}");
        private void onPlayerSpecialEffect(int entryNumber, GameConstants.Role role, SpecialEffect effect, string name) => Log.Add($"effect {entryNumber} {effect}");
        private void onStartSadakoEffect() => SadakoAlpha = 1f;
        private void onEndSadakoEffect() => SadakoAlpha = 0f;
        private void onSetSadakoEffectAlpha(float alpha) => SadakoAlpha = alpha;

        /// <summary>
        /// Removes exactly the thirty handlers that SetEvent adds; a handler added there without a
        /// matching removal here would stay attached to the old source.
        /// </summary>
        private void Unset()
        {
            // With no source yet, or after an earlier Unset, there is nothing to detach, so
            // repeated calls and an early OnDestroy do nothing.
            if (gameUIEvent == null) return;
            gameUIEvent.OnTimerChange -= onTimerChange;
            gameUIEvent.OnScoreChange -= onScoreChange;
            gameUIEvent.InitializeCharacters -= onInitializeCharacters;
            gameUIEvent.InitializeMyPlayerDetail -= onInitializeMyPlayerDetail;
            gameUIEvent.InitStageStatus -= onInitStageStatus;
            gameUIEvent.InitChargePointMiniMap -= onInitChargePointMiniMap;
            gameUIEvent.InitPlayerMiniMap -= onInitPlayerMiniMap;
            gameUIEvent.SetPlayerMiniMapIconVisible -= onSetPlayerMiniMapIconVisible;
            gameUIEvent.SetPlayerPositionMiniMap -= onSetPlayerPositionMiniMap;
            gameUIEvent.OnChangeRoleStart -= onChangeRoleStart;
            gameUIEvent.OnChangeRole -= onChangeRole;
            gameUIEvent.OnChangeRoleEnd -= onChangeRoleEnd;
            gameUIEvent.OnChangeRoleFinished -= onChangeRoleFinished;
            gameUIEvent.OnCheckPointChanged -= onCheckPointChanged;
            gameUIEvent.PlayCheckPointBalloon -= onPlayCheckPointBalloon;
            gameUIEvent.OnDown -= onDown;
            gameUIEvent.OnGekihaOwn -= onGekihaOwn;
            gameUIEvent.OnGekihaOther -= onGekihaOther;
            gameUIEvent.OnGameStartReady -= onGameStartReady;
            gameUIEvent.OnGameStartGo -= onGameStartGo;
            gameUIEvent.OnFailedOverTime -= onFailedOverTime;
            gameUIEvent.OnRoleChangeStartReady -= onRoleChangeStartReady;
            gameUIEvent.OnRoleChangeStartGo -= onRoleChangeStartGo;
            gameUIEvent.OnGoalCutScene -= onGoalCutScene;
            gameUIEvent.OnGameEnd -= onGameEnd;
            gameUIEvent.PlaySkillCutIn -= onPlaySkillCutIn;
            gameUIEvent.OnPlayerSpecialEffect -= onPlayerSpecialEffect;
            gameUIEvent.OnStartSadakoEffect -= onStartSadakoEffect;
            gameUIEvent.OnEndSadakoEffect -= onEndSadakoEffect;
            gameUIEvent.SetSadakoEffectAlpha -= onSetSadakoEffectAlpha;
            // Clearing the reference makes a second Unset stop at the null check instead of
            // removing handlers again.
            gameUIEvent = null;
        }

        /// <summary>
        /// Unity calls this when the component is destroyed; detaching here stops the source from
        /// calling handlers on a destroyed receiver and from keeping it reachable through its
        /// delegates.
        /// </summary>
        void OnDestroy() => Unset();
    }
}
