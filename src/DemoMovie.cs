/*
 * Plays one demo movie with its BGM, a credit-chance logo and a ranking view, then unloads its own
 * scene. Init picks the label set from the entry count. CoStart then loads the BGM and ranking
 * icons, loads and prepares the clip, starts video and BGM, wipes in and launches CoMain. CoMain
 * polls every frame for a quit request or for the end of playback and hands off to Exit. Exit
 * wipes to black, releases audio and the clip, sets the status and unloads the scene. OnDestroy
 * frees the render texture, the player output, any clip still held and the icon pool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UJKNET;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class DemoMovie : DemoSceneBase
{
    [SerializeField]
    private VideoPlayer m_VideoPlayer;
    [SerializeField]
    private RawImage m_MovieUI;

    [SerializeField, Space(10)]
    private PlayScoreRankingView m_rankingView = null;
    [SerializeField]
    private GameObject demoPlayLogo = null;

    // 動画再生用のレンダーテクスチャ
    private RenderTexture m_MovieTexture = null;

    /// <summary>
    /// Category passed to ContentsAssetLoader.LoadUIAsset together with the movie label of the
    /// current set.
    /// </summary>
    private const string categoryLabel = "DemoMovie";

    // ラベル名とラベルセットのリスト
    private readonly static List<(bool showCreditChance, string movieLabelName, string bgmLabelName)> s_labelSetList
        = new List<(bool, string, string)>()
    {
        (false, "OPdemo.mp4", "BGM_MOVIE1"),
        (true, "demo_movie_1.mp4", "BGM_DEMO1"),
        (true, "demo_movie_2.mp4", "BGM_DEMO2"),
    };

    // 現在表示のラベル
    private (bool showCreditChance, string movieLabelName, string bgmLabelName) currentLabelSet;

    // 動画クリップ用アセット
    private ContentsAssetLoadOperator<VideoClip> movieAssetOperator;

    /// <summary>
    /// Filled from the open ranking's characters and handed to the ranking view. It is disposed in
    /// OnDestroy.
    /// </summary>
    private readonly CharacterIconPool m_characterIconPool = new CharacterIconPool();

    public override void Init(object enterCount = null)
    {
        // The entry count cycles through the three label sets: counts 0, 1, 2 and 3 give indexes
        // 0, 1, 2 and 0.
        var idx = (int)enterCount % s_labelSetList.Count;
        StartCoroutine(CoStart(idx));
    }

    IEnumerator CoStart(int movieIndex)
    {
        // A 1920x1080 texture with a 24-bit depth buffer, shared by the player output and the
        // RawImage, is created on each run and destroyed in OnDestroy.
        m_MovieTexture = new RenderTexture(1920, 1080, 24);
        currentLabelSet = GetLabelSetBy(movieIndex);

        var cb = new CallbackReceiver();
        // The BGM load is started here but only awaited at yield return cb, so it overlaps with
        // the icon reload.
        UJKAudio.LoadBgm(currentLabelSet.bgmLabelName, cb.Callback);

        m_VideoPlayer.targetTexture = m_MovieTexture;
        m_MovieUI.texture = m_MovieTexture;

        var rankingCache = RankingDataManager.Instance.OpenRanking;
        // Icons are reloaded only when an open ranking exists. Otherwise the view still gets a
        // null Contents.
        if (rankingCache != null)
            yield return m_characterIconPool.Reload(rankingCache.Ranking.Select(e => e.Character));

        if (m_rankingView)
        {
            m_rankingView.CharacterPool = m_characterIconPool;
            m_rankingView.Contents = rankingCache?.Ranking;
            m_rankingView.Play();
        }

        yield return cb;

        movieAssetOperator = ContentsAssetLoader.LoadUIAsset<VideoClip>(categoryLabel, currentLabelSet.movieLabelName);
        yield return movieAssetOperator;

        m_VideoPlayer.clip = movieAssetOperator.resource;
        m_VideoPlayer.Prepare();
        // Play is called only after the player reports isPrepared for the loaded clip.
        yield return new WaitWhile(() => m_VideoPlayer.isPrepared == false);
        m_VideoPlayer.Play();

        UJKAudio.PlayBgm(currentLabelSet.bgmLabelName);
        // The logo is shown only for sets whose showCreditChance is true, so the first set never
        // shows it.
        demoPlayLogo?.SetActive(currentLabelSet.showCreditChance);

        SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Default);

        // CoMain starts after Play, so its first isPlaying check runs only once playback has been
        // requested.
        StartCoroutine(CoMain());
    }

    void OnDestroy()
    {
        m_MovieUI.texture = null;
        if (m_MovieTexture != null)
        {
            Destroy(m_MovieTexture);
            m_MovieTexture = null;
        }
        if (m_VideoPlayer.isPlaying) m_VideoPlayer.Stop();

        // This is null when Exit has already released the clip, so the release happens once on
        // either path.
        if (movieAssetOperator != null)
        {
            movieAssetOperator.Release();
            movieAssetOperator = null;
        }

        m_VideoPlayer.targetTexture = null;
        m_characterIconPool.Dispose();
    }

    private IEnumerator CoMain()
    {
        while (true)
        {
            // A quit request is checked before the end of playback, so if both happen in the same
            // frame the scene exits with FinishQuit.
            if (requestQuit != QuitRequestReason.None)
            {
                yield return Exit(Status.FinishQuit);
                yield break;
            }

            if (m_VideoPlayer.isPlaying == false)
            {
                // When the movie stops, any Default wipe still running is awaited before exiting
                // with Finish.
                yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);
                yield return Exit(Status.Finish);
                yield break;
            }

            yield return null;
        }
    }

    IEnumerator Exit(Status s)
    {
        if (status != Status.Running)
            yield break;

        // Audio and the clip are released only after the black Sub2 wipe has ended. The status is
        // set just before the scene unloads.
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Black, WipeManager.ScreenFlag.Sub2, false);
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Sub2);

        demoPlayLogo?.SetActive(false);
        UJKAudio.UnloadBgm(currentLabelSet.bgmLabelName);
        currentLabelSet = default;

        movieAssetOperator.Release();
        movieAssetOperator = null;

        SetStatus(s);
        SceneLoader.UnloadSceneAsync(gameObject.scene);
    }

    private (bool showCreditChance, string movieLabelName, string bgmLabelName) GetLabelSetBy(int movieIndex)
    {
        return s_labelSetList[movieIndex];
    }
}
