/*
 * Shows a league season summary. Load sets the title and starts loading rank sprites for the reset
 * and maximum ranks and, when a trophy id is given, the trophy sprite. A shared counter calls
 * loadedCallback once every started load has completed. ViewStart then plays a fixed, timed in and
 * out animation and calls its own callback. The load handles are released in OnDestroy.
 */
using ChaseGame;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeagueView : MonoBehaviour
{
    /// <summary> アニメータ </summary>
    [SerializeField]
    private Animator m_Animator;
    /// <summary> タイトル描画対象 </summary>
    [SerializeField]
    private TMP_Text m_Title;
    /// <summary> リセットランク画像描画対象 </summary>
    [SerializeField]
    private Image m_ImgResetRank;
    /// <summary> 最大ランク画像描画対象 </summary>
    [SerializeField]
    private Image m_ImgMaxRank;
    /// <summary> 報酬画像描画対象 </summary>
    [SerializeField]
    private Image m_ImgTrophy;
    /// <summary> 報酬ルートオブジェクト </summary>
    [SerializeField]
    private GameObject m_TrophyRoot;
    /// <summary> 報酬名描画対象 </summary>
    [SerializeField]
    private TextMeshProUGUI m_TrophyName;
    /// <summary> リセットランクスプライト取得AsyncOperation </summary>
    private ContentsAssetLoadOperator<Sprite> m_AopResetRank;
    /// <summary> 最大ランクスプライト取得オペレーション </summary>
    private ContentsAssetLoadOperator<Sprite> m_AopMaxRank;
    /// <summary> 報酬スプライト取得オペレーション </summary>
    private ContentsAssetLoadOperator<Sprite> m_AopTrophy;


    /// <summary>
    /// 情報設定/リソース読み込み開始
    /// </summary>
    /// <param name="resetRank"> リセットランク </param>
    /// <param name="title"> シーズン名 </param>
    /// <param name="maxRank"> 最大ランク </param>
    /// <param name="trophyId"> 報酬ID </param>
    /// <param name="loadedCallback"> 読み込み終了コールバック </param>
	public void Load( GameConstants.MatchingRank resetRank, string title, GameConstants.MatchingRank maxRank, string trophyId, System.Action loadedCallback)
    {
        m_Title.text = title;

        // Raised once per started load, giving 2 without a trophy and 3 with one.
        int targetLoadFinishCount = 0;

        int finishCount = 0;
        System.Action finishCallback = () =>
        {
            // Each completion adds one, and loadedCallback fires once the count reaches the
            // target, e.g. the third completion when a trophy is loading.
            finishCount += 1;
            if (finishCount >= targetLoadFinishCount)
            {
                CallbackUtil.InvokeSafety(loadedCallback);
            }
        };

        // 開始時のランク
        m_AopResetRank = LoadRankSprite( resetRank );
        m_AopResetRank.completed += (_res) =>
        {
            // A null result still counts as finished, and the image keeps its previous sprite.
            if (_res != null)
            {
                m_ImgResetRank.sprite = _res.result2;
            }

            finishCallback();
        };
        targetLoadFinishCount += 1;

        // 最大ランク
        m_AopMaxRank = LoadRankSprite( maxRank );
        m_AopMaxRank.completed += (_res) =>
        {
            if (_res != null)
            {
                m_ImgMaxRank.sprite = _res.result2;
            }

            finishCallback();
        };
        targetLoadFinishCount += 1;

        // A null or empty trophy id hides the trophy area, and only the two rank loads are
        // awaited.
        if (string.IsNullOrEmpty(trophyId))
        {
            m_TrophyRoot.SetActive(false);
            return;
        }

        // The trophy is looked up by id in the master data table.
        var trophyData = MasterDataManager.GetInstance().Trophy.param.Find( (_item) => { return _item.id == trophyId; });

        m_TrophyRoot.SetActive(true);

        // The name is fitted to the width of its text rect.
        TextMeshProUtility.SetTextAdjust(m_TrophyName, trophyData.name, m_TrophyName.rectTransform.sizeDelta.x);

        m_AopTrophy = ContentsAssetLoader.LoadUIAsset<Sprite>("ModeSelect", trophyData.spriteAsset);
        m_AopTrophy.completed += (_res) =>
        {
            if (_res != null)
            {
                m_ImgTrophy.sprite = _res.result2;
            }

            finishCallback();
        };

        targetLoadFinishCount += 1;

    }

    /// <summary>
    /// ランクのスプライト取得
    /// </summary>
    /// <param name="rank"> ランク </param>
    private ContentsAssetLoadOperator<Sprite> LoadRankSprite(GameConstants.MatchingRank rank )
    {
        // NONE uses its own sprite; any other rank uses its numeric value padded to two digits,
        // e.g. 3 gives "ui_league_rank_03.png".
        if (rank == GameConstants.MatchingRank.NONE)
        {
            return ContentsAssetLoader.LoadUIAsset<Sprite>("ModeSelect", "Textures/rank/ui_league_rank_none.png");
        }

        return ContentsAssetLoader.LoadUIAsset<Sprite>("ModeSelect", "Textures/rank/ui_league_rank_" + ((int)rank).ToString("00") + ".png");
    }

    private void OnDestroy()
    {
        if( m_AopMaxRank != null )
        {
            m_AopMaxRank.Release();
            m_AopMaxRank = null;
        }
        if( m_AopResetRank != null )
        {
            m_AopResetRank.Release();
            m_AopResetRank = null;
        }
        if( m_AopTrophy != null )
        {
            m_AopTrophy.Release();
            m_AopTrophy = null;
        }
    }

    /// <summary>
    /// 表示開始
    /// </summary>
    public void ViewStart( System.Action finishCallback)
    {
        StartCoroutine( CoViewMain( finishCallback ));
    }

    /// <summary>
    /// 表示Main
    /// </summary>
    private IEnumerator CoViewMain(System.Action finishCallback)
    {
        //開幕時効果音
        UJKAudio.PlaySfx("SFX_EVT_REWARD1");

        m_Animator.SetTrigger("in");
        // Fixed timings in scaled time: 7 s after "in", then 1 s after "out", before the callback
        // runs.
        yield return new WaitForSeconds(7.0f);
        m_Animator.SetTrigger("out");
        yield return new WaitForSeconds(1.0f);
        CallbackUtil.InvokeSafety(finishCallback);
    }
}
