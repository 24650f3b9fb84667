/*
 * Cycles the sprite shown on the required Image through m_sprites, moving to the next one once
 * m_changeNextTime seconds have built up and wrapping to the first after the last. An empty array
 * leaves the Image's sprite unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    [RequireComponent(typeof(Image))]
    public class SpriteChanger : MonoBehaviour
    {
        /// <summary>
        /// Limited to 0.1–10 in the inspector; for example, 3 with four sprites shows each for
        /// about 3 s and returns to the first after about 12 s.
        /// </summary>
        [SerializeField][Range(0.1f,10)]
        private float       m_changeNextTime = 3f;
        [SerializeField]
        private Sprite[]    m_sprites;

        private float       m_currentTime;
        private Image       m_image;
        private int         m_index;
        // Start is called before the first frame update
        void Start()
        {
            m_image         = GetComponent<Image>();
            m_index         = 0;
            m_currentTime   = 0;

            if (m_sprites.Length > 0)
            {
                m_image.sprite = m_sprites[m_index];
            }
        }

        // Update is called once per frame
        void Update()
        {
            m_currentTime += Time.deltaTime;

            if (m_currentTime >= m_changeNextTime)
            {
                m_index++;
                // Past the end the index wraps to 0; with an empty array it stays 0 and the sprite
                // is never set.
                if (m_index >= m_sprites.Length || m_index < 0)
                {
                    m_index = 0;
                }

                if (m_sprites.Length > 0)
                {
                    m_image.sprite = m_sprites[m_index];
                }
            
                // Reset to 0 rather than reduced by the interval, so the overshoot of the frame
                // that crossed the limit is dropped.
                m_currentTime = 0;
            }
        }
    }
}
