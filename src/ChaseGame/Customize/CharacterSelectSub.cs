/*
 * Subscene part that, after the shared CoIn, holds in CoMain by yielding one frame at a time while
 * its step stays Processing, and in CoOut unloads the scene it belongs to. The step field and the
 * Step enum are private, so only code in this class can move the step from Processing to End.
 */
using System.Collections;
using UnityEngine;

#pragma warning disable 0169

namespace ChaseGame.Customize
{
    /// <summary>
    /// CharacterSelectのサブシーン
    /// キャラクター切り替え前にロードされてキャラクターを切り替えて、アンロードされる
    /// </summary>
    public class CharacterSelectSub : CustomizeSceneParts
    {
        private Step m_step;

        /// <summary>
        /// メインシーン処理
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator CoMain()
        {
            // Set on every entry to CoMain, so the loop below keeps yielding a frame per pass
            // until m_step is changed to End.
            m_step = Step.Processing;
            while (m_step == Step.Processing)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The yield on SceneLoader.UnloadSceneAsync holds the coroutine until the scene that holds
        /// this GameObject has been unloaded.
        /// </summary>
        protected override IEnumerator CoOut()
        {
            base.CoOut();

            // サブシーンのアンロード
            yield return SceneLoader.UnloadSceneAsync(gameObject.scene);
        }


        /// <summary>
        /// ステップ
        /// </summary>
        private enum Step
        {
            /// <summary>
            /// 処理中
            /// </summary>
            Processing,
            /// <summary>
            /// 終了
            /// </summary>
            End,           
        }
    }
}
