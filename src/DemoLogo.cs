/*
 * Plays a fixed opening sequence of four panels (m_Warning, m_Garvetra, m_Eamusement, m_Rsa) and
 * then closes its own scene. CoMain shows each panel through the shared WipeManager, holds it for
 * three seconds, and wipes it away before showing the next. Update watches requestQuit each frame.
 * Exit lets only the first Finish or FinishQuit through while status is Running. CoExit then runs
 * the scene's own wipe objects, applies a black Sub2 wipe and unloads the scene.
 */
using System.Collections;
using ChaseGame.System;
using TestModeSkeleton;
using UJKNET;
using UnityEngine;

public class DemoLogo : DemoSceneBase
{
    [SerializeField]
    private GameObject m_Warning;
    [SerializeField]
    private GameObject m_Garvetra;
    [SerializeField]
    private GameObject m_Eamusement;
    [SerializeField]
    private GameObject m_Rsa;

    [SerializeField, Space(10)]
    private WipeBehaviour m_WipeMain;       // ワイプもどき　本体
    [SerializeField]
    private WipeBehaviour m_WipeSub;        // ワイプもどき　アプリ起動時専用

    /// <summary>
    /// Handle of the running CoMain, kept so CoExit can stop the panel sequence when a quit arrives
    /// part way through.
    /// </summary>
    Coroutine m_CoMain;

    void Start()
    {
        // All panels and both local wipes start hidden, so only CoMain and CoExit decide what
        // becomes visible and when.
        m_Warning.SetActive(false);
        m_Garvetra.SetActive(false);
        m_Eamusement.SetActive(false);
        m_Rsa.SetActive(false);
        m_WipeMain.gameObject.SetActive(false);
        m_WipeSub.gameObject.SetActive(false);

        GimmickManager.Instance.PlayGimmick(GimmickPattern.DefaultOff, null);

        // The coroutine handle is stored here because the quit path in CoExit needs it to stop the
        // sequence.
        m_CoMain = StartCoroutine(CoMain());
    }

    IEnumerator CoMain()
    {
        // With TurboSkip set, every panel is skipped and the scene goes straight to Exit with
        // Finish.
        if (DebugIO.TurboSkip == false)
        {
            m_Warning.SetActive(true);
            SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Default);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            // Each panel is held for three seconds after its wipe has ended, so an unskipped run
            // takes four such holds plus the wipe times.
            yield return new WaitForSeconds(3f);

            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Fade, WipeManager.ScreenFlag.Sub1, false);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            // The outgoing panel is hidden and the next one shown only after the wipe-in has
            // ended.
            m_Warning.SetActive(false);
            m_Garvetra.SetActive(true);
            SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Sub1);
            UJKAudio.PlaySfx("SFX_GARVETRA");
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            yield return new WaitForSeconds(3f);

            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Fade, WipeManager.ScreenFlag.Sub1, false);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            m_Garvetra.SetActive(false);
            m_Eamusement.SetActive(true);
            SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Sub1);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            yield return new WaitForSeconds(3f);

            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Fade, WipeManager.ScreenFlag.Sub1, false);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            m_Eamusement.SetActive(false);
            m_Rsa.SetActive(true);
            SingletonBehaviour<WipeManager>.Instance.WipeOut(WipeManager.ScreenFlag.Sub1);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            yield return new WaitForSeconds(3f);

            SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Fade, WipeManager.ScreenFlag.Sub1, false);
            yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Default);

            m_Rsa.SetActive(false);
        }

        Exit(Status.Finish);
    }

    void Update()
    {
        // This runs every frame while a quit is pending, but Exit ignores repeat calls once status
        // leaves Running, so CoExit starts only once.
        if (requestQuit != QuitRequestReason.None)
        {
            Exit(Status.FinishQuit);
        }
    }

    void Exit(Status s)
    {
        if (status != Status.Running)
            return;

        // Status is set before CoExit starts, which lets CoExit's first check see FinishQuit on
        // the quit path.
        SetStatus(s);
        StartCoroutine(CoExit(s));
    }

    IEnumerator CoExit(Status s)
    {
        if (status == Status.FinishQuit)
        {
            // Only the quit path stops CoMain, because on the Finish path CoMain has already
            // reached its last step.
            StopCoroutine(m_CoMain);

            m_WipeMain.gameObject.SetActive(true);
            m_WipeSub.gameObject.SetActive(true);

            // Both local wipes run together, and the wait lasts until both report IsEnd.
            m_WipeMain.WipeIn("", false);
            m_WipeSub.WipeIn("", false);
            yield return new WaitWhile(() => m_WipeMain.IsEnd() == false || m_WipeSub.IsEnd() == false);
        }
        else
        {
            m_WipeSub.gameObject.SetActive(true);
            m_WipeSub.WipeIn("", false);
            yield return new WaitUntil(() => m_WipeSub.IsEnd());
        }

        // Both paths end with the black Sub2 wipe, and the scene is unloaded only after that wipe
        // has ended.
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.Black, WipeManager.ScreenFlag.Sub2, false);
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.Sub2);

        SetStatus(s);
        SceneLoader.UnloadSceneAsync(gameObject.scene);
    }
}
