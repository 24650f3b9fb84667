/*
 * Runs the sort-type and sort-order controls of the dress-up list. Neither setting is kept in the
 * component: Type and Order read and write ints on XrpcDataManager.Instance.UserCustomize, falling
 * back to RECORD and DOWN when the stored int is not a defined enum value. Init shows the stored
 * settings. Each button press toggles one setting, updates its label or arrow animation, raises
 * ChangeSortSettings with this component and plays a sound. Button listeners are added in OnEnable
 * and removed in OnDisable.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    public class DressUpSort : MonoBehaviour
    {
        [SerializeField]
        GameObject SortBase;
        [SerializeField]
        Button SortTypeButton;
        [SerializeField]
        TextMeshProUGUI SortTypeText;

        [SerializeField]
        Button SortOrderButton;
        [SerializeField]
        Animator SortOrderImage;

        /// <summary>
        /// Label shown on the type button for each SortType. Every SortType value needs an entry,
        /// or the lookups in InitSortTypeButton and PressSortTypeButton throw KeyNotFoundException.
        /// </summary>
        readonly IReadOnlyDictionary<SortType, string> TypeString = new Dictionary<SortType, string>() {

            { SortType.RECORD ,"入手"},
            { SortType.NAME ,"名前"},

        };

        public enum SortType
        {
            RECORD,
            NAME,
        }

        public enum SortOrderType
        {
            DOWN,//降順
            UP,//昇順
        }

        public SortType Type
        {
            get
            {
                SortType default_ret = SortType.RECORD;
                int sortType = XrpcDataManager.Instance.UserCustomize.SelectDressSortType;
                // Guards against stored ints outside the enum. For example, a stored 1 reads as
                // NAME, while a stored 7 falls back to RECORD.
                if (typeof(SortType).IsEnumDefined(sortType))
                {
                    return (SortType)sortType;
                }

                return default_ret;
            }

            private set
            {
                // Writes straight to user data with no local copy, so the next read of Type
                // returns the new value.
                XrpcDataManager.Instance.UserCustomize.SetSelectDressSortType((int)value);
            }
        }

        public SortOrderType Order
        {
            get
            {

                SortOrderType default_ret = SortOrderType.DOWN;
                int sortOrderType = XrpcDataManager.Instance.UserCustomize.SelectDressSortOrderType;
                // Same guard as Type. For example, a stored 1 reads as UP, while a stored -1 falls
                // back to DOWN.
                if (typeof(SortOrderType).IsEnumDefined(sortOrderType))
                {
                    return (SortOrderType)sortOrderType;
                }

                return default_ret;

            }
            private set
            {
                XrpcDataManager.Instance.UserCustomize.SetSelectDressSortOrderType((int)value);
            }
        }

        /// <summary>
        /// ソート設定が変わった時のイベント
        /// </summary>
        public global::System.Action<DressUpSort> ChangeSortSettings;

        //****************プロセス**************

        //---Unity---

        // 初期化
        private void Awake()
        {
        }

        // 有効化
        private void OnEnable()
        {

            SortTypeButton.onClick.AddListener(() => {

                PressSortTypeButton();

            });

            SortOrderButton.onClick.AddListener(() => {

                PressSortOrderButton();

            });
        }

        // 無効化
        private void OnDisable()
        {
            // RemoveAllListeners clears every listener on both buttons, not only the ones OnEnable
            // added.
            SortTypeButton.onClick.RemoveAllListeners();
            SortOrderButton.onClick.RemoveAllListeners();
        }

        // ソート初期化
        public void Init()
        {
            // Nothing in this component calls Init. The label and arrow reflect the stored
            // settings only after it is called.
            InitSortTypeButton();
            InitSortOrderButton();
        }

        // ソートタイプボタン初期化
        private void InitSortTypeButton()
        {
            SortTypeText.text = TypeString[Type];
        }

        private void PressSortTypeButton()
        {

            // Flips between the two types, so RECORD becomes NAME and NAME becomes RECORD. The
            // label below is then read back through the getter.
            switch (Type)
            {
                case SortType.RECORD:

                    Type = SortType.NAME;
                    break;

                case SortType.NAME:

                    Type = SortType.RECORD;
                    break;

                default:

                    Type = SortType.RECORD;
                    break;

            }

            SortTypeText.text = TypeString[Type];

            // Listeners run after the new value is stored, so reading Type from the passed
            // component gives the new setting.
            CallbackUtil.InvokeSafety(this.ChangeSortSettings, this);

            UJKAudio.PlaySfx("SFX_SYS_INPUT2");
        }

        private void InitSortOrderButton()
        {

            // Exactly one of "down" and "up" is left set, so the arrow animator moves to the state
            // for the stored order.
            switch (Order)
            {
                case SortOrderType.DOWN:

                    SortOrderImage.SetTrigger("down");
                    SortOrderImage.ResetTrigger("up");
                    break;

                case SortOrderType.UP:

                    SortOrderImage.ResetTrigger("down");
                    SortOrderImage.SetTrigger("up");
                    break;

            }

        }

        private void PressSortOrderButton()
        {
            switch (Order)
            {
                case SortOrderType.DOWN:

                    Order = SortOrderType.UP;
                    break;

                case SortOrderType.UP:

                    Order = SortOrderType.DOWN;
                    break;

                default:

                    Order = SortOrderType.DOWN;
                    break;

            }

            // Reads Order back after writing it and drives the arrow the same way
            // InitSortOrderButton does.
            switch (Order)
            {
                case SortOrderType.DOWN:

                    SortOrderImage.SetTrigger("down");
                    SortOrderImage.ResetTrigger("up");
                    break;

                case SortOrderType.UP:

                    SortOrderImage.ResetTrigger("down");
                    SortOrderImage.SetTrigger("up");
                    break;

            }

            CallbackUtil.InvokeSafety(this.ChangeSortSettings, this);

            UJKAudio.PlaySfx("SFX_SYS_INPUT2");

        }

        public void SetActive(bool isActive)
        {
            // Shows or hides the whole sort panel through its root object.
            SortBase.SetActive(isActive);
        }
    }
}
