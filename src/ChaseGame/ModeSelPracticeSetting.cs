/*
 * Runs the practice-mode settings panel on the mode select screen. The Load coroutine builds the
 * list of stages that have a practice image and preloads those images into a pool. It then sets
 * the starting CPU level, stage and role. Open plays the panel's entry animation, or marks the
 * panel decided at once when Load did not finish. Listeners attached in OnEnable step the CPU
 * level, the stage and the role; each step clamps its value and shows or hides the arrow buttons
 * at the ends. A stage change only starts an animation, and the sprite is swapped when that
 * animation's event calls StageImageChange. OnDisable writes the selection into the
 * PracticeSettings found in Start and then disposes the image pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ChaseGame
{
    /// <summary>
    /// Practice mode settings on the mode select screen
    /// </summary>
    public class ModeSelPracticeSetting : MonoBehaviour
    {
        /// <summary>
        /// Found once in Start; OnDisable writes the chosen stage, CPU level and role into it.
        /// </summary>
        private PracticeSettings Settings;

        [SerializeField]
        private Animator MainAnimator = null;

        [SerializeField]
        private Image CpuLevelNumImg = null;

        [SerializeField]
        private Button CpuLevelDownButton = null;

        [SerializeField]
        private Button CpuLevelUpButton = null;

        [SerializeField]
        private Sprite[] CpuLevelNumList = null;

        [SerializeField]
        private Image StageImg = null;

        [SerializeField]
        AnimationEventManager StageImgChangeAnimEvent;

        [SerializeField]
        Animator StageImgChangeAnim;

        [SerializeField]
        private Button StagePrevButton = null;

        [SerializeField]
        private Button StageNextButton = null;

        [SerializeField]
        private Sprite[] StageImgList = null;

        /// <summary>
        /// Filled by Load in the practice config's order. stageIndex indexes this list, and the
        /// image pool is keyed by the same ids.
        /// </summary>
        private List<string> StageSelectList; // StageId List

        [SerializeField]
        private Button StartRoleGetter = null;
        [SerializeField]
        private Button StartRoleChaser = null;

        [SerializeField]
        private GameObject StartGetterSelectObj = null;

        [SerializeField]
        private GameObject StartChaserSelectObj = null;

        /// <summary>
        /// Index 0 holds the getter highlight and index 1 the chaser highlight, matching RoleList's
        /// values, so SelectRole can index by the enum.
        /// </summary>
        private List<GameObject> selectAnimObjects;

        [SerializeField]
        private Button DecideButton = null;

        public bool IsDecided { get; private set; }

        private int cpu;
        private int stageIndex;

        /// <summary>
        /// The numeric values double as indexes into selectAnimObjects.
        /// </summary>
        enum RoleList
        {
            START_GETTER = 0,
            START_CHASER,
        }

        private RoleList role;

        /// <summary>
        /// Set only when Load completes. It gates Open and the write-back in OnDisable, and Unload
        /// clears it.
        /// </summary>
        private bool IsLoaded;

        private UIImagePool imagePool = new UIImagePool();

        /// <summary>
        /// Selected CPU level
        /// </summary>
        public int SelectCpuLevel => cpu;

        /// <summary>
        /// Selected stage master id
        /// </summary>
        public string SelectStageName {
            get
            {
                if (StageSelectList != null &&
                    0 <= stageIndex && stageIndex < StageSelectList.Count)
                {
                    return StageSelectList[stageIndex];
                }
                // Returns the same default id as Load's stageName parameter when the list is
                // missing or stageIndex is out of range.
                return "Shibuya01";
            }
        }

        /// <summary>
        /// Whether the player starts as the chaser
        /// </summary>
        public bool IsFirstOniTurn => role == RoleList.START_CHASER;

        public IEnumerator Load(int cpuLevel = 0, string stageName = "Shibuya01", bool isFirstOniTurn = false)
        {
            // Unload disposes the pool and sets it to null, so a Load after a disable needs a
            // fresh pool.
            if (this.imagePool == null)
                this.imagePool = new UIImagePool();

            StageSelectList = new List<string>();
            var imagePaths =new List<(string id, string path)>();

            // Without a practice config, or below without a stage that has an image, the coroutine
            // ends early, IsLoaded stays false, and Open then marks the screen decided at once.
            if (null == SystemDataManager.Instance.GameConfigPractice)
                yield break;

            // Collect the stages that have a practice image
            foreach(var stageId in SystemDataManager.Instance.GameConfigPractice.stage)
            {
                StageDataParam stage = MasterDataManager.GetInstance().StageData.Find(stageId);
                if (stage != null && !string.IsNullOrEmpty(stage.PracticeStageImagePath))
                {
                    StageSelectList.Add(stageId);
                    imagePaths.Add((stageId, "Textures/PracticeStageImage/" + stage.PracticeStageImagePath));
                }
            }

            if (StageSelectList.Count == 0)
                yield break;

            yield return this.imagePool.Reload("ModeSelect", imagePaths);

            // Initial selection
            SelectCPULv(cpuLevel);
            // An unknown name selects the first stage; for example, with the list [A, B, C] and
            // "B", the index is 1.
            SelectStage(
                StageSelectList.Contains(stageName) ? StageSelectList.FindIndex(x => x == stageName) : 0);
            // SelectRole hides the old role's highlight before showing the new one; on the first
            // Load the old role is the field default, START_GETTER.
            SelectRole(isFirstOniTurn ? RoleList.START_CHASER : RoleList.START_GETTER);
            // Cleared so that a panel loaded again can be decided again.
            IsDecided = false;
            IsLoaded = true;
        }

        private void Unload()
        {
            this.imagePool.Dispose();
            this.imagePool = null;

            IsLoaded = false;
        }

        void Start()
        {
            this.Settings = FindObjectOfType<PracticeSettings>();

            {
                selectAnimObjects = new List<GameObject>();
                selectAnimObjects.Add(StartGetterSelectObj);
                selectAnimObjects.Add(StartChaserSelectObj);

                foreach (GameObject animObj in selectAnimObjects)
                {
                    // Hides both highlights; SelectRole later turns exactly one of them on.
                    animObj.SetActive(false);
                }
            }

            // The stage sprite is assigned only when the change animation raises this signal, not
            // in SelectStage.
            StageImgChangeAnimEvent.Subscribe(AnimationEventManager.AnimationSignal.StageImgChangeAnimEvent, StageImageChange);

        }

        /// <summary>
        /// Shows the settings UI
        /// </summary>
        public void Open()
        {
            if (!this.IsLoaded)
            {
                // With nothing loaded there is nothing to show, so a caller waiting on IsDecided
                // moves on at once.
                this.IsDecided = true;
                return;
            }
            MainAnimator.SetTrigger("in");
        }

        public void Decide()
        {
            // Makes repeated presses play the sound and hide the panel only once.
            if (IsDecided) { return; }

            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");

            MainAnimator.gameObject.SetActive(false);

            IsDecided = true;
        }

        /// <summary>
        /// Sets the CPU level
        /// </summary>
        void SelectCPULv(int lv)
        {
            // Clamps to 0..9; for example, -1 gives 0 and 10 gives 9, so the click handlers can
            // pass cpu - 1 or cpu + 1 without checks.
            cpu = Math.Min(Math.Max(lv, 0), 9);

            if (cpu == 0)
                VisibleSupport.Deactivate(CpuLevelDownButton);
            else
                VisibleSupport.Activate(CpuLevelDownButton);

            if (cpu == 9)
                VisibleSupport.Deactivate(CpuLevelUpButton);
            else
                VisibleSupport.Activate(CpuLevelUpButton);

            // A scene without its level art answers no sprite (a blank).
            CpuLevelNumImg.sprite = CpuLevelNumList.ElementAtOrDefault(cpu);
        }

        void SelectStage(int stage)
        {
            int min = 0;
            // Load calls this only with at least one stage, so max is never below min.
            int max = StageSelectList.Count - 1;

            // For example, with 3 stages an index of -1 becomes 0 and 3 becomes 2.
            this.stageIndex = Math.Min(Math.Max(stage, min), max);

            // With one stage, both arrows are hidden.
            if (min == max)
            {
                VisibleSupport.Deactivate(StagePrevButton);
                VisibleSupport.Deactivate(StageNextButton);
            }

            else
            {
                if (this.stageIndex == min)
                    VisibleSupport.Deactivate(StagePrevButton);
                else
                    VisibleSupport.Activate(StagePrevButton);

                if (this.stageIndex == max)
                    VisibleSupport.Deactivate(StageNextButton);
                else
                    VisibleSupport.Activate(StageNextButton);
            }

            // StageImageChange reads stageIndex when the animation event fires, so quick repeated
            // clicks show the last chosen stage.
            StageImgChangeAnim.SetTrigger("change");

        }

        void StageImageChange()
        {
            // Rents by stage id, the same keys Load passed to Reload.
            StageImg.sprite = this.imagePool.Rent(this.StageSelectList[this.stageIndex]);
        }

        /// <summary>
        /// Sets the starting role
        /// </summary>
        void SelectRole(RoleList select)
        {
            // The old highlight is hidden before the new one is shown, so when select equals role
            // the highlight stays on.
            selectAnimObjects[(int)this.role].SetActive(false);
            selectAnimObjects[(int)select].SetActive(true);
            this.role = select;
        }

        void OnEnable()
        {
            // Added here and removed in OnDisable, so listeners do not stack up across repeated
            // enables.
            if (CpuLevelDownButton) CpuLevelDownButton.onClick.AddListener(OnClickCpuLvDown);
            if (CpuLevelUpButton) CpuLevelUpButton.onClick.AddListener(OnClickCpuLvUp);
            if (StagePrevButton) StagePrevButton.onClick.AddListener(OnClickStagePrev);
            if (StageNextButton) StageNextButton.onClick.AddListener(OnClickStageNext);
            if (StartRoleGetter) StartRoleGetter.onClick.AddListener(OnClickGetter);
            if (StartRoleChaser) StartRoleChaser.onClick.AddListener(OnClickChaser);
            if (DecideButton) DecideButton.onClick.AddListener(Decide);
        }

        void OnDisable()
        {
            if (CpuLevelDownButton) CpuLevelDownButton.onClick.RemoveListener(OnClickCpuLvDown);
            if (CpuLevelUpButton) CpuLevelUpButton.onClick.RemoveListener(OnClickCpuLvUp);
            if (StagePrevButton) StagePrevButton.onClick.RemoveListener(OnClickStagePrev);
            if (StageNextButton) StageNextButton.onClick.RemoveListener(OnClickStageNext);
            if (StartRoleGetter) StartRoleGetter.onClick.RemoveListener(OnClickGetter);
            if (StartRoleChaser) StartRoleChaser.onClick.RemoveListener(OnClickChaser);
            if (DecideButton) DecideButton.onClick.RemoveListener(Decide);

            // Store the selection
            if (IsLoaded)
            {
                // Only a completed Load guarantees that stageIndex is valid for StageSelectList.
                Settings.StageID = StageSelectList[stageIndex];
                Settings.CPULv = cpu;
                // True means the player starts as the chaser.
                Settings.StartRole = role == RoleList.START_CHASER;
            }

            // Unload
            Unload();
        }

        /// <summary>
        /// Each handler steps by one and relies on the clamping in SelectCPULv or SelectStage at
        /// the ends.
        /// </summary>
        public void OnClickCpuLvDown()
        {
            SelectCPULv(cpu - 1);
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
        public void OnClickCpuLvUp()
        {
            SelectCPULv(cpu + 1);
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
        public void OnClickStagePrev()
        {
            SelectStage(stageIndex - 1);
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
        public void OnClickStageNext()
        {
            SelectStage(stageIndex + 1);
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
        public void OnClickGetter()
        {
            SelectRole(RoleList.START_GETTER);
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }

        public void OnClickChaser()
        {
            SelectRole(RoleList.START_CHASER);
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
        }
    }
}
