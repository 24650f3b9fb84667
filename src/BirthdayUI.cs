/*
 * Plays a one-shot birthday presentation. Open starts the CoMain coroutine, which loads the
 * character name sprite and character image, fills in one or two comments and up to three reward
 * icons, and fades the panel in. It then shows comment 1 and, if given, comment 2, each held for a
 * timed wait, before fading out and calling the finish callback. The waits poll the Animator's
 * layer 0 state by full-path hash, and CoWait can end early on a click or the decide input. IsOpen
 * prevents overlapping runs and is cleared only as CoMain's last step.
 */
using ChaseGame;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BirthdayUI : MonoBehaviour
{
    /// <summary> 各パーツのルートオブジェクト </summary>
	[SerializeField]
    private GameObject m_Root;

    /// <summary> キャラ名の画像描画対象 </summary>
    [SerializeField]
    private Image m_ImgCharaName;

    /// <summary> キャラクター表示オブジェクト </summary>
    [SerializeField]
    private CharacterImage m_CharacterImage;

    /// <summary> コメント1 </summary>
    [SerializeField]
    private TMP_Text m_TxtComment1;

    /// <summary> コメント2 </summary>
    [SerializeField]
    private TMP_Text m_TxtComment2;

    /// <summary> 表示/非表示アニメーション管理用アニメータ </summary>
	[SerializeField]
    private Animator m_Animator;

    /// <summary> コメント1 アニメーション管理用アニメーター </summary>
    [SerializeField]
    private Animator m_AnimComment1;

	/// <summary> コメント2 アニメーション管理用アニメーター </summary>
	[SerializeField]
    private Animator m_AnimComment2;

    /// <summary> 報酬アイテム1枚描画用オブジェクト </summary>
    [SerializeField]
    private GameObject m_ItemRoot1;

    /// <summary> 報酬アイテム2枚描画用オブジェクト </summary>
    [SerializeField]
    private GameObject m_ItemRoot2;

    /// <summary> 報酬アイテム3枚描画用オブジェクト </summary>
    [SerializeField]
    private GameObject m_ItemRoot3;

    /// <summary> イベントトリガー </summary>
    private EventTrigger m_EventTrigger;

    /// <summary> キャラ名スプライト取得敵AsyncOperation </summary>
    private ContentsAssetLoadOperator<Sprite> m_NameSpriteAop;

    /// <summary>　キャラ画像取得用AsyncOperation </summary>
    private ContentsAssetLoadOperator<CharacterImageDataset> m_CharacterImageAop;

    /// <summary> 現在表示出力中のコメントアニメータ </summary>
    private Animator m_CurrentCommentAnimator;

    /// <summary> アイテムアイコン生成アイテムプール </summary>
    private ItemIconPool m_IcomPool = new ItemIconPool();

    /// <summary> オブジェクトが開いているかどうかを取得する </summary>
	public bool IsOpen
    {
        // Set true in Open before the coroutine starts and false only as the last step of CoMain,
        // so it stays true through the fade-out and the finish callback.
        get;
        protected set;
    }

    /// <summary> 開始 </summary>
	private void Start()
    {
        // The root stays hidden until CoMain activates it.
        m_Root.SetActive(false);

        // Expects an EventTrigger on the same GameObject; a click on it sets isTouch, which CoWait
        // reads to end a wait early.
        m_EventTrigger = GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener(onScreenTouch);
        m_EventTrigger.triggers.Add(entry);

    }

    private void OnDestroy()
    {
        // Handles from the last run are kept until the next run or destruction, so they are
        // released here.
        if( m_NameSpriteAop != null )
        {
            m_NameSpriteAop.Release();
            m_NameSpriteAop = null;
        }
        if( m_CharacterImageAop != null )
        {
            m_CharacterImageAop.Release();
            m_CharacterImageAop = null;
        }
        if( m_EventTrigger != null )
        {
            m_EventTrigger.triggers.Clear();
            m_EventTrigger = null;
        }

        m_IcomPool.Dispose();
        m_IcomPool = null;


    }

    /// <summary>
    /// 開く
    /// </summary>
    /// <param name="idChara"> キャラクターID </param>
    /// <param name="comment1"> コメント1 </param>
    /// <param name="comment2"> コメント2 </param>
    /// <param name="reward"> 報酬一覧 </param>
    /// <param name="finishCallback"> 終了時コールバック </param>
	public void Open( int idChara, string comment1, string comment2, List<string> reward, System.Action finishCallback )
    {
        // A second Open during a run is ignored entirely, including its finishCallback, which is
        // never called.
        if (IsOpen)
        {
            return;
        }

        IsOpen = true;

        StartCoroutine( CoMain( idChara, comment1, comment2, reward, finishCallback ) );
    }

    /// <summary>
    /// バースデー演出メイン
    /// </summary>
    /// <param name="idChara"> キャラクターID </param>
    /// <param name="comment1"> コメント1 </param>
    /// <param name="comment2"> コメント2 </param>
    /// <param name="reward"> 報酬一覧 </param>
    /// <param name="finishCallback"> 終了時コールバック </param>
    private IEnumerator CoMain( int idChara, string comment1, string comment2, List<string> reward, System.Action finishCallback )
    {

        // Waits one frame before the panel is shown.
        yield return null;

        m_Root.SetActive(true);

        bool existsComment2 = false;

        // Handles from an earlier run are released before being replaced, so a reopened panel does
        // not keep the old loads alive.
        if (m_NameSpriteAop != null)
        {
            m_NameSpriteAop.Release();
        }
        // The id is padded to three digits, e.g. id 7 gives "ui_chara_name_007.png".
        m_NameSpriteAop = ContentsAssetLoader.LoadUIAsset<Sprite>("Birthday", "Textures/CharaName/ui_chara_name_" + idChara.ToString("000") + ".png");
        if (m_CharacterImageAop != null)
        {
            m_CharacterImageAop.Release();
        }
        m_CharacterImageAop = ContentsAssetLoader.LoadCharaImageDataset(idChara, ContentsAssetLoader.CharaSpriteVariation.Normal, "");

        // Both loads are started before either is awaited, and their resources are read only after
        // both yields.
        yield return m_NameSpriteAop;
        yield return m_CharacterImageAop;

        m_ImgCharaName.sprite = m_NameSpriteAop.resource;
        // キャラクター画像描画
        m_CharacterImage.SetDataset(m_CharacterImageAop.resource);

        // テキスト描画
        m_TxtComment1.text = comment1;

        // A null or empty comment2 skips the whole second comment phase; m_TxtComment2 keeps
        // whatever text it already had.
        existsComment2 = !string.IsNullOrEmpty(comment2);
        if (existsComment2)
        {
            // テキスト描画
            m_TxtComment2.text = comment2;
        }

        // 報酬アイテム表示対象制御
        GameObject itemRoot = null;
        // Picks the layout root that matches the reward count. With no rewards, no root is
        // toggled, each keeps its previous active state, and the icon loop below does not run.
        if (reward.Count == 1)
        {
            m_ItemRoot1.SetActive(true);
            m_ItemRoot2.SetActive(false);
            m_ItemRoot3.SetActive(false);
            itemRoot = m_ItemRoot1;
        }
        else if (reward.Count == 2)
        {
            m_ItemRoot1.SetActive(false);
            m_ItemRoot2.SetActive(true);
            m_ItemRoot3.SetActive(false);
            itemRoot = m_ItemRoot2;
        }
        if (reward.Count == 3)
        {
            m_ItemRoot1.SetActive(false);
            m_ItemRoot2.SetActive(false);
            m_ItemRoot3.SetActive(true);
            itemRoot = m_ItemRoot3;
        }

        // Icons for all reward ids are loaded into the pool before any is rented.
        yield return m_IcomPool.Reload(reward);

        for (int index = 0; index < reward.Count; index++)
        {
            // 報酬アイテム表示
            Sprite sprite = m_IcomPool.Rent(reward[index]);
            // Children named item_1 to item_N under the chosen root get the sprites in list order,
            // e.g. with 2 rewards reward[1] goes to "item_2" under m_ItemRoot2.
            itemRoot.transform.Find(string.Format("item_{0}", index + 1)).GetComponent<Image>().sprite = sprite;
        }

        // フェードインを行う
        m_Animator.SetTrigger("in");

        // 出現効果音再生
        UJKAudio.PlaySfx("SFX_EVT_BIRTHDAY1");

        // Set by CoCommentShow once comment 1 has finished its in-animation; that coroutine runs
        // alongside the wait for the panel's loop state.
        bool commentIn = false;
        // コメント1を表示させる
        StartCoroutine(CoCommentShow( () => { commentIn = true; }));


        // birthday_loopのアニメーションが終わるまで待つ
        yield return CoWaitAnimHash(m_Animator, Animator.StringToHash("Base Layer.birthday_loop"));

        // コメント1の事像表示まで待つ
        yield return new WaitWhile( () => !commentIn);

        // 強制で一定時間待たせる
        yield return CoWait(15.0f);

        // Reached once the panel is in its loop state, comment 1 is fully in, and the 15 s hold
        // has elapsed or been skipped by input.
        if (existsComment2)
        {
            // コメント2を表示する場合

            // コメント1非表示
            m_CurrentCommentAnimator.SetTrigger("out");

            // コメント1の非表示終了まで待つ
            yield return CoWaitAnimHashAndTime(m_CurrentCommentAnimator, Animator.StringToHash("Base Layer.comment_out"));

            // コメント2表示
            m_AnimComment2.SetTrigger("in");
            // Tracked so the final fade-out sends "out" to whichever comment is currently visible.
            m_CurrentCommentAnimator = m_AnimComment2;

            // コメント2の表示終了まで待つ
            yield return CoWaitCommentIn(m_CurrentCommentAnimator);

            // 強制で一定時間待たせる
            yield return CoWait(15.0f);
        }

        // フェードアウト
        m_Animator.SetTrigger("out");
        if (m_CurrentCommentAnimator != null)
        {
            m_CurrentCommentAnimator.SetTrigger("out");
        }

        // birthday_idleのアニメーションが終わるまで待つ
        yield return CoWaitAnimHash(m_Animator, Animator.StringToHash("Base Layer.birthday_idle"));

        // 終了時コールバック呼び出し
        if (finishCallback != null)
        {
            // Runs before the root is hidden and IsOpen is cleared, so an Open call made from
            // inside the callback is ignored.
            finishCallback();
        }

        m_Root.SetActive(false);
        IsOpen = false;
    }

    /// <summary>
    /// コメントの表示を行う
    /// </summary>
    /// <param name="finishCallback"> 終了時コールバック </param>
    private IEnumerator CoCommentShow(System.Action finishCallback)
    {
        // 開始前に3秒待つ
        yield return new WaitForSeconds(3.0f);

        // Comment 1 enters 3 s after CoCommentShow starts, which is shortly after the panel's "in"
        // trigger.
        m_AnimComment1.SetTrigger("in");
        m_CurrentCommentAnimator = m_AnimComment1;
        yield return CoWaitCommentIn(m_CurrentCommentAnimator);
        if (finishCallback != null)
        {
            finishCallback();
        }
    }

    /// <summary>
    /// コメントイン終了まで待機
    /// </summary>
	private IEnumerator CoWaitCommentIn(Animator animator)
    {
        // The full path includes the "Base Layer" name, matching the layer 0 check in
        // CoWaitAnimHashAndTime.
        int hash = Animator.StringToHash("Base Layer.comment_in");
        yield return CoWaitAnimHashAndTime(animator, hash);
    }

    /// <summary>
    /// 指定のアニメーションハッシュに達するまで待機
    /// </summary>
    /// <param name="animator"> アニメーター </param>
    /// <param name="hash"> 対象ハッシュ </param>
	private IEnumerator CoWaitAnimHash(Animator animator, int hash)
    {
        while (true)
        {
            // Only the state is compared, not its progress, so this ends on the first frame the
            // state is active and keeps waiting for as long as it is never reached.
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash.CompareTo(hash) == 0)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 指定のアニメーションハッシュに達するまで待機(指定時間での終了)
    /// </summary>
    /// <param name="animator"> アニメーター </param>
    /// <param name="hash"> 対象ハッシュ </param>
    private IEnumerator CoWaitAnimHashAndTime(Animator animator, int hash)
    {
        while (true)
        {
            var animState = animator.GetCurrentAnimatorStateInfo(0);
            // Also requires normalizedTime of at least 1, one full pass through the state; e.g.
            // 0.8 keeps waiting.
            if (animState.fullPathHash.CompareTo(hash) == 0 && animState.normalizedTime >= 1.0f)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 画面タッチ時処理
    /// </summary>
    /// <param name="data"> イベントデータ </param>
    private void onScreenTouch(BaseEventData data)
    {
        // Stays set until the next CoWait clears it.
        isTouch = true;
    }
    private bool isTouch = false;

    /// <summary>
    /// 指定の秒数またはキャンセルかタッチまで待機
    /// </summary>
    private IEnumerator CoWait(float wait)
    {
        // Ends at whichever comes first: wait seconds of scaled game time, a click on the event
        // trigger, or the decide input.
        float timeout = Time.time + wait;
        // Cleared so a click made before this wait began does not cut it short.
        isTouch = false;

        while ( (Time.time < timeout ) && ( ( isTouch != true) && ( !UJKIO.IsDecideTrigger() ) ) )
        {
            yield return null;
        }
    }
}
