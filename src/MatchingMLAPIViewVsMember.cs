/*
 * One player's slot on the VS panel, showing the "you" and COM marks, name, title, character icon
 * and two skill names. OnEnable caches the Animator and the widths of the title and skill text
 * boxes; PlayerTitle and Skill1/Skill2 then fit their text into those widths. CharaId loads a
 * normal and an alternate icon per character and shows the one for the given role. Activate and
 * ActivateEmpty then drive the panel animator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using ChaseGame;
using ChaseGame.System;
using ChaseGame.UserData;

public class MatchingMLAPIViewVsMember : MonoBehaviour
{
    [SerializeField]
    [Header("--- プレーヤーインフォ ---")]
	private Image m_YouImage;

    [SerializeField]
    private Image m_ComImage;

    [SerializeField]
    TextMeshProUGUI m_NameText;

    [SerializeField]
    TextMeshProUGUI m_TitleText;

    [SerializeField]
    Image m_CharaIconImage;

    [SerializeField]
    TextMeshProUGUI m_Skill1;

    [SerializeField]
    TextMeshProUGUI m_Skill2;

    [SerializeField]
    UIChatBalloon m_chat;

    Animator _panelAnimator;

    Sprite[] _icons = null;
    Sprite[] _baseImageSprites = null;
    Sprite[] _baseIconImageSprite = null;

    // TextUIのサイズ
    float _skillTextSize = 0;
    /// <summary>
    /// Captured in OnEnable before any text is set, so they hold the layout widths from the prefab.
    /// </summary>
    float _titleTextSize = 0;

    void Awake()
	{
	}

	void OnEnable()
	{
        // Cached here; Activate and ActivateEmpty use it, so they must be called after the object
        // has been enabled.
        _panelAnimator = GetComponent<Animator>();

        _skillTextSize = m_Skill1.rectTransform.sizeDelta.x;
        _titleTextSize = m_TitleText.rectTransform.sizeDelta.x;

        // UIの表示を初期化
        m_YouImage.enabled = false;
        m_ComImage.enabled = false;
    }

    public void SetYou()
    {
        // UIの設定
        m_YouImage.enabled = true;
    }

    public void PlayerName(string name)
    {
        // UIの設定
        m_NameText.text = name;
    }

    public void PlayerTitle(ShogoParam shogo)
    {
        m_TitleText.SetTextAdjust(shogo.name, _titleTextSize);
    }

    public void CharaId(int charaId, GameConstants.Role firstRole)
    {
        // The arrays are rebuilt on each call. CHASER and GETTER are used as indices into
        // two-element arrays, so both must convert to 0 or 1.
        _icons = new Sprite[2] { null, null };
        _baseImageSprites = new Sprite[2] { null, null };
        _baseIconImageSprite = new Sprite[2] { null, null };

        // Load
        CharaSpriteDataManager sprm = CharaSpriteDataManager.Instance;
        _icons[(int)GameConstants.Role.CHASER] = sprm.GetCharacterIconSprite(charaId, CharaDispState.normal);
        _icons[(int)GameConstants.Role.GETTER] = sprm.GetCharacterIconSprite(charaId, CharaDispState.sasotte);

        // The icon shown is chosen by firstRole from the two loaded above: normal for CHASER,
        // sasotte for GETTER.
        m_CharaIconImage.sprite = _icons[(int)firstRole];
    }

    public void Skill1(string name)
    {
        // UIの設定
        m_Skill1.SetTextAdjust(name, _skillTextSize);
    }

    public void Skill2(string name)
    {
        // UIの設定
        m_Skill2.SetTextAdjust(name, _skillTextSize);
    }

    public void Activate()
    {
        // キャラクターが登場
        _panelAnimator.SetBool("in", true);
    }

	/// <summary>
	/// Sets the animator's "empty" parameter in place of "in", so the slot is shown as having no
	/// player.
	/// </summary>
	public void ActivateEmpty()
	{
		// プレーヤー非表示
		_panelAnimator.SetBool("empty", true);
	}

    void OnDestroy()
    {
    }
}
