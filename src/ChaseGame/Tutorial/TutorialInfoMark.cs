/*
 * Positions and animates three tutorial highlight marks chosen by MarkShape: an L, an S and a
 * square. Each shape has its own Animator for in and out and its own GameObject for placement, and
 * Display and SetTransform map the shape to the matching field. Only the square can be resized:
 * SetSquareTrans writes one width and height into every RectTransform in squareTransformList.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoMark : MonoBehaviour
    {
        public enum MarkShape
        {
            SHAPE_L,
            SHAPE_S,
            SHAPE_SQUARE
        }

        public enum Animation
        {
            ANIME_IN,
            ANIME_OUT
        }

        [SerializeField] private Animator markAnimatorL = default;
        [SerializeField] private GameObject markObjL = default;
        [SerializeField] private Animator markAnimatorS = default;
        [SerializeField] private GameObject markObjS = default;
        [SerializeField] private Animator markAnimatorSquare;
        [SerializeField] private GameObject markObjSquare;
        /// <summary>
        /// Pieces of the square mark that all receive the same size; an empty list leaves only the
        /// position change.
        /// </summary>
        [SerializeField] private List<RectTransform> squareTransformList;

        /// <summary>
        /// Resetting the opposite trigger first keeps an unconsumed one from reversing the
        /// animation just requested.
        /// </summary>
        public void Display(MarkShape shape, Animation animation)
        {
            Animator animator = null;
            switch (shape)
            {
                case MarkShape.SHAPE_L:
                    animator = markAnimatorL;
                    break;
                case MarkShape.SHAPE_S:
                    animator = markAnimatorS;
                    break;
                case MarkShape.SHAPE_SQUARE:
                    animator = markAnimatorSquare;
                    break;
            }

            switch (animation)
            {
                case Animation.ANIME_IN:
                    animator.ResetTrigger("out");
                    animator.SetTrigger("in");
                    break;
                case Animation.ANIME_OUT:
                    animator.ResetTrigger("in");
                    animator.SetTrigger("out");
                    break;
            }
        }

        /// <summary>
        /// localPosition and localScale are relative to the mark's parent. A shape whose object is
        /// unassigned or destroyed fails the Unity object truth check and is skipped.
        /// </summary>
        public void SetTransform(MarkShape shape, Vector3 pos, Vector3 scale)
        {
            GameObject work = null;
            switch (shape)
            {
                case MarkShape.SHAPE_L:
                    work = markObjL;
                    break;
                case MarkShape.SHAPE_S:
                    work = markObjS;
                    break;
                case MarkShape.SHAPE_SQUARE:
                    work = markObjSquare;
                    break;
            }

            if (work)
            {
                work.transform.localPosition = pos;
                work.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Moves the square and sets each listed sizeDelta, leaving scale unchanged, unlike
        /// SetTransform. Example: width 200 and height 80 give every RectTransform in the list a
        /// sizeDelta of (200, 80).
        /// </summary>
        public void SetSquareTrans(Vector3 pos, float width, float height)
        {
            markObjSquare.transform.localPosition = pos;
            foreach (RectTransform trans in squareTransformList)
            {
                trans.sizeDelta = new Vector2(width, height);
            }
        }
    }
}
