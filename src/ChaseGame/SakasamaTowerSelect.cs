/*
 * Drives a two-step choice of a tower, then a floor. Menu stick input, debug arrow keys and the
 * decide button are turned into five delegates that TowerSelect and FloorSelect fill with handlers
 * from the tower and floor frames. Update throttles input with one shared cooldown and, from the
 * input path, fires at most one delegate per frame. Each phase subscribes its handlers and starts
 * the frame's selection; the phase's completion handler stores the result and unsubscribes them.
 * CoMainInit must run before either phase, and CoMainFinish releases the sprites and clears every
 * delegate afterwards.
 */
using System;
using System.Collections;
using ChaseGame.SimpleScroll;
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame
{
    public class SakasamaTowerSelect : MonoBehaviour
    {
        [SerializeField] private Animator yochanTextAnim;
        [SerializeField] private TowerImageLoader imageLoader;
        [SerializeField] private TowerSelect towerFrame;
        [SerializeField] private FloorSelect floorFrame;

        public int SelectedTowerID { get; protected set; }
        public int SelectedFloorNumber { get; protected set; }

        private Action ActionSelect;
        private Action ActionLeft;
        private Action ActionRight;
        private Action ActionUp;
        private Action ActionDown;

        /// <summary>
        /// Cooldown in seconds; directional and decide input is read only once it has run down to
        /// zero.
        /// </summary>
        private float inputTimer = 0;
        /// <summary>
        /// Set by RequestSelect, which each phase appends after the frame's own select handler.
        /// While it is true, Update re-invokes ActionSelect every frame, so a select the frame
        /// ignored (for example while it is still scrolling) is retried until the completion
        /// handler removes the handlers. Only the start of each phase clears it.
        /// </summary>
        private bool IsRequireSelect = false;

        private void Update()
        {
            // 入力待ち時間計算
            inputTimer -= Time.deltaTime;
            // Clamping keeps a long frame from leaving a negative balance, so the += below always
            // starts from zero: a move sets 0.1 s and a decide sets 1.0 s.
            inputTimer = Mathf.Max(inputTimer, 0);

            if (IsRequireSelect)
            {
                CallbackUtil.InvokeSafety(ActionSelect);
            }

            var inputMove = UJKIO.GetVector2(Vector2InputType.Menu);

            // 入力待ち
            if (inputTimer <= 0)
            {
                // The single | evaluates both sides, and arrow keys count only in debug builds.
                // Directions are tested in the order left, right, down, up, then decide, so a
                // diagonal stick at (-0.9, 0.9) gives only ActionLeft. Holding the stick repeats
                // the move about every 0.1 s.
                if (inputMove.x <= -0.8f | (Input.GetKeyUp(KeyCode.LeftArrow) && Debug.isDebugBuild))
                {
                    inputTimer += 0.1f;
                    CallbackUtil.InvokeSafety(ActionLeft);
                }
                else if (inputMove.x >= 0.8f | (Input.GetKeyUp(KeyCode.RightArrow) && Debug.isDebugBuild))
                {
                    inputTimer += 0.1f;
                    CallbackUtil.InvokeSafety(ActionRight);
                }
                else if (inputMove.y <= -0.8f | (Input.GetKeyUp(KeyCode.DownArrow) && Debug.isDebugBuild))
                {
                    inputTimer += 0.1f;
                    CallbackUtil.InvokeSafety(ActionDown);
                }
                else if (inputMove.y >= 0.8f | (Input.GetKeyUp(KeyCode.UpArrow) && Debug.isDebugBuild))
                {
                    inputTimer += 0.1f;
                    CallbackUtil.InvokeSafety(ActionUp);
                }
                else if (UJKIO.IsDecideTrigger())
                {
                    inputTimer += 1.0f;
                    CallbackUtil.InvokeSafety(ActionSelect);
                }
            }
        }

        public IEnumerator CoMainInit()
        {
            // Images load first because the tower items read their sprites from this loader when
            // drawn.
            yield return imageLoader.Init();

            // The carousel opens on the tower of the player's last challenged record.
            var lastTowerId = XrpcDataManager.Instance.UserPlay.GetSakasamaLastChallenge();
            var sakasama = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(lastTowerId);
            yield return towerFrame.Init(sakasama.towerID);

            yield return floorFrame.Init();
        }

        public IEnumerator CoMainFinish()
        {
            yield return imageLoader.Finish();

            ActionSelect = default;
            ActionLeft = default;
            ActionRight = default;
            ActionUp = default;
            ActionDown = default;
        }

        /// <summary>
        /// Runs while the player picks a tower: left and right move the cursor, and decide selects.
        /// Yielding the receiver keeps the caller waiting until the tower frame reports the chosen
        /// id, which is stored in SelectedTowerID.
        /// </summary>
        public IEnumerator TowerSelect()
        {
            IsRequireSelect = false;

            ActionSelect += towerFrame.OnSelectTower;
            ActionSelect += RequestSelect;

            ActionLeft += towerFrame.OnSelectPrev;
            ActionRight += towerFrame.OnSelectNext;

            var callback = towerFrame.StartTowerSelect();

            callback.complete += _aop =>
            {
                SelectedTowerID = _aop.result;

                ActionSelect -= towerFrame.OnSelectTower;
                ActionSelect -= RequestSelect;
                ActionLeft -= towerFrame.OnSelectPrev;
                ActionRight -= towerFrame.OnSelectNext;
            };


            yield return callback;
        }

        /// <summary>
        /// Follows the same pattern as TowerSelect, but up and down move the cursor. The floor
        /// frame receives the chosen tower, the player's reached floor in it, and the floor-status
        /// lookup as a delegate.
        /// </summary>
        public IEnumerator FloorSelect()
        {
            yochanTextAnim.SetTrigger("change");

            IsRequireSelect = false;

            ActionSelect += floorFrame.OnSelectFloor;
            ActionSelect += RequestSelect;
            ActionUp += floorFrame.OnSelectPrev;
            ActionDown += floorFrame.OnSelectNext;

            int lastreachFloorId = XrpcDataManager.Instance.UserPlay.GetSakasamaReachFloorNumber(SelectedTowerID);

            var callback = floorFrame.StartFloorSelect(SelectedTowerID, lastreachFloorId,
                XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus);

            callback.complete += _aop =>
            {
                SelectedFloorNumber = _aop.result;

                ActionSelect -= floorFrame.OnSelectFloor;
                ActionSelect -= RequestSelect;
                ActionUp -= floorFrame.OnSelectPrev;
                ActionDown -= floorFrame.OnSelectNext;
            };


            yield return callback;
        }

        private void RequestSelect()
        {
            IsRequireSelect = true;
        }

        /// <summary>
        /// Gives external callers the same 1 s guard that the decide button has.
        /// </summary>
        public void SelectDecide()
        {
            if (inputTimer <= 0)
            {
                inputTimer += 1.0f;
                CallbackUtil.InvokeSafety(ActionSelect);
            }
        }

        /// <summary>
        /// Called by the scene timer when it runs out; it skips the cooldown so the current
        /// highlight is selected at once.
        /// </summary>
        public void Timeup()
        {
            CallbackUtil.InvokeSafety(ActionSelect);
        }
    }
}
