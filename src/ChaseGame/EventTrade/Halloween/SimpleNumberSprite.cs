/*
 * Maps a bingo number to a sprite. Number n uses the (n-1)th set of sprites, and an index picks a
 * sprite within that set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade.Halloween
{
    [Serializable]
    public class MultipleSprites
    {
        public List<Sprite> sprites;
        private int SettingSpriteCount => sprites?.Count ?? 0;
        /// <summary>
        /// The index wraps by the sprite count, e.g. index 5 with three sprites picks 2. A null
        /// list returns null, and an empty list divides by zero.
        /// </summary>
        internal Sprite GetSprite(int index) => sprites?[index % SettingSpriteCount];
    }

    public class SimpleNumberSprite : MonoBehaviour
    {
        [SerializeField]
        private Image target;
        [SerializeField]
        private List<MultipleSprites> multipleSprites;

        private void Awake()
        {
        }

        public void SetNumber(int number, int index = 0)
        {
            // Numbers are 1-based: 0, negatives, or a number above the set count throw, e.g. 10
            // with nine sets.
            if (number <= 0 || multipleSprites.Count <= number - 1)
                throw new Exception("Setting bingo number is faulted");

            var sprite = multipleSprites[number - 1].GetSprite(index);
            target.sprite = sprite;
        }

    }
}
