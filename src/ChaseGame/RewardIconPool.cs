/*
 * Loads medal sprites ahead of time and hands them out by texture name. Preload is a coroutine
 * that loads each new texture one at a time and moves successful loads into m_pool, while m_cache
 * marks names whose load is still in flight. Get returns only pooled sprites, so it gives null for
 * a name Preload has not finished, and Dispose releases each pooled load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// リザルト画面のアイコンを保持するクラス
    /// </summary>
    public class RewardIconPool : IRewardIconPool, IDisposable
    {
        /// <summary>
        /// プール
        /// </summary>
        private readonly Dictionary<string, ContentsAssetLoadOperator<Sprite>> m_pool = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();

        /// <summary>
        /// ロード処理キャッシュ
        /// </summary>
        private readonly Dictionary<string, ContentsAssetLoadOperator<Sprite>> m_cache = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();

        /// <summary>
        /// プリロードを設定する
        /// </summary>
        public IEnumerator Preload(IEnumerable<MedalDataParam> medals)
        {
            foreach(var medal in medals)
            {
                // Skipping names that are already pooled or in flight means duplicate medals or
                // repeated Preload calls never load the same texture twice.
                if (this.m_pool.ContainsKey(medal.textureName))
                {
                    continue;
                }

                if (this.m_cache.ContainsKey(medal.textureName))
                {
                    continue;
                }

                // ロード開始
                var proccess = ContentsAssetLoader.LoadUIAsset<Sprite>("Medal", medal.textureName + ".png");

                // Recording the name before waiting stops a concurrent Preload from starting the
                // same load.
                this.m_cache.Add(medal.textureName, proccess);

                // アセットロード中
                yield return new WaitUntil(() => proccess.callback.isFinish || proccess.isAbort);

                // Failed or aborted loads are not pooled and are dropped from m_cache, so a later
                // Preload tries them again.
                if (proccess.resource)
                {
                    this.m_pool.Add(medal.textureName, proccess);
                }

                this.m_cache.Remove(medal.textureName);
            }
        }

        /// <summary>
        /// アイコンを出力する
        /// </summary>
        public Sprite Get(MedalDataParam medal)
        {
            if(medal is null)
            {
                return null;
            }

            ContentsAssetLoadOperator<Sprite> op = null;
            if (this.m_pool.TryGetValue(medal.textureName, out op))
            {
                // Returns the sprite held by the pooled load operator.
                return op.resource;
            }

            return null;
        }

        /// <summary>
        /// プールの破棄
        /// </summary>
        public void Dispose()
        {
            foreach(var item in this.m_pool)
            {
                // Releases each pooled load operator.
                item.Value.Release();
            }
        }
    }
}
