/*
 * Base for the entry scene's steps. Start restarts the shared entry timer with m_timeOutSecond if
 * a timer system exists, and plays or stops the timer's count sound according to m_soundSfx. It
 * then runs CoPartsFlow, which runs CoIn, the subclass's CoMain and CoOut in that order and then
 * calls Exit. The default CoOut marks the entry as timed out if the timer has finished and clears
 * the Application output. It then fires "out" on every in/out animator and waits for each one's
 * fade to near its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
  namespace Entry
  {
    /** @brief エントリー中の各種類を提供するクラスの基底クラス
    */
    public abstract class AEntryPartsBase : SceneStackBase
    {
      protected const string ANIMATOR_BASE_LAYER = "Base Layer";
      protected const float FADE_ANIMATION_TIME = 0.9f;
      //音がなる、ならない
      [SerializeField]
      bool m_soundSfx = false;

      [SerializeField]
      int m_timeOutSecond = 999;

      [SerializeField]
      protected Animator[] m_allInOutAnimatior;

      /** @brief パーツのメイン処理
      */
      protected abstract IEnumerator CoMain();

      protected virtual IEnumerator Start()
      {
        if (EntrySceneData.TimerSystem != null)
        {
          EntrySceneData.TimerSystem.StartTimer(m_timeOutSecond);
        }

        //タイマー音が鳴る、なる
        if (m_soundSfx == true)
        {
          EntrySceneData.TimerObject.PlayCountSfx();
        }
        else
        {
          EntrySceneData.TimerObject.StopCountSfx();
        }

        // Start waits on the whole flow, so Exit runs only after CoOut has finished.
        yield return CoPartsFlow();
      }

      /** @brief パーツイン・パートメイン・パートアウトを実行する
      */
      protected IEnumerator CoPartsFlow()
      {
        yield return CoIn();
        yield return CoMain();
        yield return CoOut();

        Exit();
      }

      /** @brief エントリー開始時の処理。制御無し
      */
      protected virtual IEnumerator CoIn()
      {
        yield return null;
      }

      /** @brief エントリー終了時の処理
      */
      protected virtual IEnumerator CoOut()
      {
        //タイムアウトしていたら中断理由をタイムアウトにする
        if (EntrySceneData.TimerSystem != null && (EntrySceneData.TimerSystem.IsFinish == true))
        {
          EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BTIMEOUT;
        }

        UJKIO.SetBoolean(BooleanOutputType.Application, false);

        if (m_allInOutAnimatior != null)
        {
          for (int i = 0; i < m_allInOutAnimatior.Length; i++)
          {
            m_allInOutAnimatior[i].SetTrigger("out");
          }

          // Gives the animators time to switch to their out state before their progress is read.
          yield return new WaitForSeconds(0.5f);

          for (int i = 0; i < m_allInOutAnimatior.Length; i++)
          {
            // Animators are checked one after another, so the total wait is set by the slowest one
            // still playing.
            int id = m_allInOutAnimatior[i].GetLayerIndex("Base Layer");
            AnimatorStateInfo state = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(id);


            // Polls every frame until this animator's current state is 90% played, for example
            // 0.95 passes and 0.5 keeps waiting.
            while (state.normalizedTime < 0.9f)
            {
              yield return null;
              state = m_allInOutAnimatior[i].GetCurrentAnimatorStateInfo(id);
            }

          }
        }
      }
    }
  }
}
