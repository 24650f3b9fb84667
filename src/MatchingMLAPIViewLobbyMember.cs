/*
 * Shows one lobby member's plate: name, title text and a character icon that swaps between front
 * and back sprites by role. Awake records the title width once. OnEnable clears the plate and
 * fetches the Animator. Activate loads the icons and plays the entry animation, and Role only
 * changes the icon after Activate has run.
 */
using ChaseGame;
using static ChaseGame.GameConstants;
using ChaseGame.System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MatchingMLAPIViewLobbyMember : MonoBehaviour
{
    //plateに表示するプレイヤーのステータス情報
    [SerializeField] [Header("--- プレーヤーインフォ ---")]
    private TextMeshProUGUI m_PlayerNameText;
    [SerializeField]
    private TextMeshProUGUI m_PlayerTitleText;
    [SerializeField]
    private Image m_CharaIconImage;

    private Animator _playerInfoAnimator = null;
    private Sprite[] _icons = null;
    private Sprite[] _baseImageSprites;         // キャラクターの画像
    private Sprite[] _baseIconImageSprite;      // キャラクターの立ち絵
    private float _playerTitleTextSize = 0.0f;          // 待機画面の称号の最大幅

    void Awake()
    {
        // Captured once, before any title is set, as the fixed width that titles are fitted into.
        _playerTitleTextSize = m_PlayerTitleText.rectTransform.sizeDelta.x;
    }

    void OnEnable()
    {
        m_PlayerNameText.text = string.Empty;
        m_CharaIconImage.sprite = null;

        // May be null if no Animator is attached, which Activate checks for.
        _playerInfoAnimator = GetComponent<Animator>();
    }


    public void PlayerName(string name, int titleID)
    {
        m_PlayerNameText.text = name;
        var shogoData = MasterDataManager.GetInstance().Shogo.GetShogoData(titleID);
        var color = shogoData.GetColorString(ShogoVisualType.MenuTitle);
        // Title text is master data's colored string for this title id, fitted to the cached
        // width.
        TextMeshProUtility.SetTextAdjust(m_PlayerTitleText, color, _playerTitleTextSize);
    }

    public void Activate(int charaId)
    {
        _icons = new Sprite[2];
        _baseImageSprites = new Sprite[2];
        _baseIconImageSprite = new Sprite[2];

        CharaSpriteDataManager chara = CharaSpriteDataManager.Instance;
        _icons[1] = chara.GetCharacterIconSprite(charaId, CharaDispState.BACK);
        _icons[0] = chara.GetCharacterIconSprite(charaId, CharaDispState.FRONT);

        // The plate starts on the back-facing icon at index 1.
        m_CharaIconImage.sprite = _icons[1];

        if (_playerInfoAnimator != null)
        {
            _playerInfoAnimator.SetBool("in", true);
        }
    }

    public void Role(Role role)
    {
        if (_icons != null)
        {
            // The role value is used directly as the index, so only roles equal to 0 or 1 are
            // valid; before Activate this does nothing.
            m_CharaIconImage.sprite = _icons[(int)role];
        }
    }
}
