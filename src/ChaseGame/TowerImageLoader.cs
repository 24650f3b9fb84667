/*
 * Loads every tower sprite and every frame sprite for the tower carousel and holds them in memory.
 * Init releases any previous set, counts towers by probing the master data and requests all loads.
 * It sets IsLoadComplete only after every request has finished, and the two getters return null
 * until then. Finish releases each loaded asset and drops both dictionaries so Init can run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.SimpleScroll;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ChaseGame
{
    public class TowerImageLoader : SimpleScrollLoader<Sprite>
    {
        /// <summary>
        /// Keyed by tower id here and by frame type in wakuAssetLoader.
        /// </summary>
        private Dictionary<int, ContentsAssetLoadOperator<Sprite>> towerAssetLoader;
        private Dictionary<int, ContentsAssetLoadOperator<Sprite>> wakuAssetLoader;

        [SerializeField] private SakasamaTowerModel data = MasterDataManager.GetInstance().SakasamaTowerData;

        internal override IEnumerator Init()
        {
            IsLoadComplete = false;

            // A repeated Init releases the earlier loads first instead of adding duplicate keys.
            if (towerAssetLoader != null || wakuAssetLoader != null)
            {
                yield return Finish();
            }

            towerAssetLoader = new Dictionary<int, ContentsAssetLoadOperator<Sprite>>();
            wakuAssetLoader = new Dictionary<int, ContentsAssetLoadOperator<Sprite>>();

            int start = 1; // 1開始だということにしておこう
            int end = start;

            // Tower ids are taken as consecutive from 1 and counted by probing floor 1. If towers
            // 1 to 3 have a floor 1 record and tower 4 does not, end becomes 3. Tower 1 is loaded
            // even if it has no record.
            while (data.GetSakasamaTowerData(end + 1, 1) != null)
            {
                end = end + 1;
            }

            yield return AllImageLoad(start, end);
        }

        internal override IEnumerator Finish()
        { 
            if (towerAssetLoader != null)
            {
                foreach (var asset in towerAssetLoader.Values)
                {
                    if (asset != null)
                    {
                        asset.Release();
                    }
                }

                towerAssetLoader.Clear();
                // Setting null lets Init tell a fresh state from a loaded one.
                towerAssetLoader = null;
            }

            if (wakuAssetLoader != null)
            {
                foreach (var asset in wakuAssetLoader.Values)
                {
                    if (asset != null)
                    {
                        asset.Release();
                    }
                }

                wakuAssetLoader.Clear();
                wakuAssetLoader = null;
            }

            yield return null;
        }

        private IEnumerator AllImageLoad(int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                towerAssetLoader.Add(i, ContentsAssetLoader.LoadTowerImage(i));
            }

            // Every tower request must finish before any frame request is made.
            yield return new WaitUntil(
                () => towerAssetLoader.All(value => value.Value.callback.isFinish));

            // Frame ids run from 1 to the largest numeric value of the frame type enum, so an enum
            // with values 1 to 4 loads four frame sprites.
            var wakuMax = Enum.GetValues(typeof(SakasamaTowerParam.TOWER_WAKU_TYPE)).Cast<int>().Max();

            for (int i = 1; i <= wakuMax; i++)
            {
                wakuAssetLoader.Add(i, ContentsAssetLoader.LoadTowerWakuImage(i));
            }

            yield return new WaitUntil(
                () => wakuAssetLoader.All(value => value.Value.callback.isFinish));
            
            IsLoadComplete = true;
        }

        /// <summary>
        /// Returns null before loading finishes or for an id that was never loaded, so callers must
        /// handle null.
        /// </summary>
        internal Sprite GetTowerResource(int towerID)
        {
            if (!IsLoadComplete)
            {
                return null;
            }

            if (!towerAssetLoader.ContainsKey(towerID))
            {
                return null;
            }

            return towerAssetLoader[towerID].resource;
        }

        internal Sprite GetWakuResource(int wakuID)
        {
            if (!IsLoadComplete)
            {
                return null;
            }

            if (!wakuAssetLoader.ContainsKey(wakuID))
            {
                return null;
            }

            return wakuAssetLoader[wakuID].resource;
        }
    }
}
