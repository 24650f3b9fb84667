/*
 * Drives a scroll wheel of SimpleScrollItem views showing a window of Numbers around a fixed
 * SelectItem. StartScroll sets each item's Number from its distance to SelectItem. CoSlideScroll
 * and CoDragScroll then shift every Number together, drive the animator's rate and direction
 * layer, and report each new selection through SelectChange. AdjustNumber wraps Numbers into the
 * start to end range when looping. Without looping, ScrollNext and ScrollPrev stop at the ends and
 * at unselectable neighbours. The IsSlideScrolling and IsDragScrolling flags block new scrolls
 * while one is running, and LastSelect locks the choice.
 */
using USnd;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace ChaseGame.SimpleScroll
{
	public class SimpleScroll : MonoBehaviour
	{
		// 選択に使用するスクロールアイテム
		[SerializeField] private List<SimpleScrollItem> ScrollItems;

		// 現在選択中のアイテム
		[SerializeField] private SimpleScrollItem SelectItem;

		// スクロールアニメーター
		[SerializeField] private Animator ScrollAnim;

		/// <summary>
		/// normalScrollTime is the duration of every slide, however many steps it covers.
		/// dragScrollSize is the pointer distance that counts as one step.
		/// </summary>
		[SerializeField] private float normalScrollTime;
		[SerializeField] private float dragScrollSize;

		[SerializeField] private bool isLoop = false;
		[SerializeField] private bool isDragHorizontal = false;
		[SerializeField] private bool isDragVertical = false;

		/// <summary>
		/// Receives the selected Number after each step of a slide.
		/// </summary>
		public Action<int> SelectChange;
		public Action ScrollFinish;

		protected int TargetIndex = 0;

		/// <summary>
		/// The range used by AdjustNumber and by the end checks in ScrollNext and ScrollPrev.
		/// </summary>
		private int _MinNumber { get; set; }
		private int _MaxNumber { get; set; }

		/// <summary>
		/// スクロール可能なアイテムを初期化
		/// </summary>
		public List<SimpleScrollItem> InitItems()
		{
			return ScrollItems;
		}

		/// <summary>
		/// スクロールを開始させる
		/// </summary>
		/// <param name="selectNumber">現在選択中の番号</param>
		public void StartScroll(int selectNumber ,int startNumber , int endNumber)
		{
			// Each Number is offset from selectNumber by the item's distance from SelectItem. With
			// SelectItem at index 2 and selectNumber 10, five items get 8 to 12, wrapped when
			// looping. SelectItem must have a neighbour on each side in ScrollItems, or the
			// neighbour reads below go out of range.
			_MinNumber = startNumber;
			_MaxNumber = endNumber;

			for (int i = 0; i < ScrollItems.Count; i++)
			{
				ScrollItems[i].Index = i;
			}

			for (int i = 0; i < ScrollItems.Count; i++)
			{
				int num = AdjustNumber(selectNumber - (SelectItem.Index - ScrollItems[i].Index));

				ScrollItems[i].Number = num;
				ScrollItems[i].UpdateData();
			}

			IsSelected = false;
			IsAbleToSelectNext = ScrollItems[SelectItem.Index + 1].IsSelectable;
			IsAbleToSelectPrev = ScrollItems[SelectItem.Index - 1].IsSelectable;
		}

		private int AdjustNumber(int num)
		{
			if (isLoop)
			{
				// 最大最小が等しい時はループ参照による無限に陥るので、予め飛ばしておく
				if (_MaxNumber == _MinNumber) { return _MaxNumber; }

				// 上限を超えるとき
				if (num > _MaxNumber)
				{ 
					// With min 1 and max 5: 6 becomes 1 and 7 becomes 2.
					return (num - _MaxNumber) % (_MaxNumber - _MinNumber + 1) - 1 + _MinNumber;
				}
				// 下限を超えるとき
				else if (num < _MinNumber)
				{
					// With min 1 and max 5: 0 becomes 5 and -1 becomes 4. C#'s % keeps the sign of
					// the dividend, which makes this land inside the range.
					return ((num - _MinNumber + 1) % ( _MaxNumber - _MinNumber + 1)) + _MaxNumber;
				}
			}

			return num;
		}

		/// <summary>
		/// 現在の選択肢を確定
		/// </summary>
		public int LastSelect()
		{
			IsSelected = true;
			return SelectItem.Number;
		}

		public IEnumerator Select()
		{
			yield return null;
		}

		/// <summary>
		/// スクロール処理
		/// </summary>
		/// <param name="index">移動させるインデックス</param>
		public void ScrollIndex(int index)
		{
			// Ignored while scrolling; the target item must be both visible and selectable.
			if (IsScrolling) { return; }

			if (!ScrollItems[index].Visible || !ScrollItems[index].IsSelectable)
			{
				return;
			}

			// A signed step count: positive slides forward, negative slides backward.
			TargetIndex = index - SelectItem.Index;
			StartCoroutine(CoSlideScroll());
		}

		/// <summary>
		/// スクロール処理
		/// </summary>
		public void ScrollNext()
		{
			if (IsScrolling) { return; }
			// Without looping, the scroll stops at _MaxNumber or when the next item cannot be
			// selected.
			if (!isLoop && SelectItem.Number >= _MaxNumber) { return; }
			if (!isLoop &&!IsAbleToSelectNext) { return; }

			TargetIndex = 1;
			StartCoroutine(CoSlideScroll());
		}

		/// <summary>
		/// スクロール処理
		/// </summary>
		public void ScrollPrev()
		{
			if (IsScrolling) { return; }
			if (!isLoop && SelectItem.Number <= _MinNumber) { return; }
			if (!isLoop && !IsAbleToSelectPrev) { return; }

			TargetIndex = -1;
			StartCoroutine(CoSlideScroll());
		}

		public void ScrollDragStart()
		{
			StartCoroutine(CoDragScroll());
		}

		public bool IsCheckScroll(int index)
		{
			if(index == SelectItem.Index) { return false; }

			return ScrollItems[index].IsSelectable;
		}

		IEnumerator CoSlideScroll(float startRate = 0)
		{
			IsSlideScrolling = true;

			float rate = startRate;
			float timer = 0;

			bool isRevers = TargetIndex < 0;
			TargetIndex = Math.Abs(TargetIndex);

			// startRate is a partial step left over from a drag. Rates above 0.5 add that much to
			// the move, and smaller ones add 1 - rate.
			float moveCount = TargetIndex + (rate == 0 ? 0 : rate > 0.5f ? rate : 1 - rate);

			int count = 0;
			int prevCount = count;

			int scrollNextLayer = ScrollAnim.GetLayerIndex("ScrollNext");
			// A weight of 1 on the ScrollNext layer plays the forward animation, and 0 plays the
			// reverse.
			ScrollAnim.SetLayerWeight(scrollNextLayer, isRevers ? 0 : 1);

			while (rate != 0 || moveCount - count != 0)
			{
				// 選択できないのならそこで止める
				if (isRevers ? !IsAbleToSelectPrev : !IsAbleToSelectNext)
				{
					break;
				}

				timer += Time.deltaTime;
				// Progress is capped at moveCount. With moveCount 2 and normalScrollTime 0.5,
				// after 0.3 s t is 1.2, which gives count 1 and rate 0.2.
				float t = Mathf.Min(moveCount * (timer / normalScrollTime), moveCount);

				count = (int)t;
				rate = t - count;

				ScrollAnim.SetFloat("rate", rate);

				if (count != prevCount)
				{
					for (int i = 0; i < ScrollItems.Count; i++)
					{
						// Every item shifts by the steps gained since the last frame, negated when
						// reversing, and wraps through AdjustNumber.
						int num = AdjustNumber((isRevers ? -(count - prevCount) : count - prevCount) + ScrollItems[i].Number);
						ScrollItems[i].Number = num;
						ScrollItems[i].UpdateData();
					}

					prevCount = count;

					// The neighbours are read again after each shift, since the next loop pass
					// checks them to stop early.
					IsAbleToSelectNext = ScrollItems[SelectItem.Index + 1].IsSelectable;
					IsAbleToSelectPrev = ScrollItems[SelectItem.Index - 1].IsSelectable;

					SelectChange.InvokeSafety(SelectItem.Number);
				}

				yield return null;
			}

			// If the slide ends on an unselectable item, it slides one more step the same way. The
			// nested call clears IsSlideScrolling, and this call clears it again.
			TargetIndex = 0;
			// 選択出来ないアイテムは後続させ、先頭に戻る
			if (!SelectItem.IsSelectable)
			{
				TargetIndex += isRevers ? -1 : 1;
				yield return CoSlideScroll();
			}

			IsSlideScrolling = false;
		}

		IEnumerator CoDragScroll()
		{
			IsDragScrolling = true;

			DragScrollStartPoint = Input.mousePosition;

			float rate = 0;
			int prev = 0;
			int[] start = new int[ScrollItems.Count];

			for (int i = 0; i < ScrollItems.Count; i++) { start[i] = ScrollItems[i].Number; }

			while (!Input.GetMouseButton(0))
			{
				// 垂直方向と水平方向を判断してスクロールさせる
				float horizontal = isDragHorizontal ? Input.mousePosition.x - DragScrollStartPoint.x : 0;
				float vertical = isDragVertical ? Input.mousePosition.y - DragScrollStartPoint.y : 0;

				// With dragScrollSize 100 and a drag of 250, count is 2 and rate 0.5. Items are
				// set to their starting Numbers plus count, without AdjustNumber wrapping.
				float sizeDirection = Mathf.Max(horizontal, vertical);
				// ドラッグした差を切捨した値
				int count = (int)(sizeDirection / dragScrollSize);
				// ドラッグした差の切捨された値を引いた率
				rate = (sizeDirection % dragScrollSize) / dragScrollSize;

				int scrollNextLayer = ScrollAnim.GetLayerIndex("ScrollNext");
				ScrollAnim.SetLayerWeight(scrollNextLayer, sizeDirection > 0 ? 1 : 0);

				ScrollAnim.SetFloat("rate", rate);

				if (count != prev)
				{
					for (int i = 0; i < ScrollItems.Count; i++)
					{
						ScrollItems[i].Number = start[i] + count;
						ScrollItems[i].UpdateData();
					}

					prev = count;
				}

				yield return null;
			}

			// A partial step left after the drag is finished by a slide that starts from that
			// rate.
			if (rate != 0) { StartCoroutine(CoSlideScroll(rate)); }

			IsDragScrolling = false;
		}

		public bool IsAbleToDragScroll 	{ get { return !IsSelected && (IsScrolling || (!isDragHorizontal && !isDragVertical)); } }
		public bool IsAbleToScroll 	    { get { return !IsSelected && IsScrolling; } }
		public bool IsAbleToSelect		{ get { return !IsSelected && !IsScrolling; } }
		public bool IsAbleToSelectNext { get; protected set; } = false;
		public bool IsAbleToSelectPrev { get; protected set; } = false;

		public bool IsSelected { get; protected set; } = false;
		public int SelectedNumber { get; protected set; } = 0;

		public bool IsSlideScrolling { get; protected set; } = false;
		public bool IsDragScrolling { get; protected set; } = false;

		/// <summary>
		/// Either kind of scroll blocks ScrollIndex, ScrollNext and ScrollPrev, and also disables
		/// IsAbleToSelect.
		/// </summary>
		public bool IsScrolling { get { return IsSlideScrolling || IsDragScrolling; } }

		/// <summary>
		/// ドラッグ移動開始位置
		/// </summary>
		Vector2 DragScrollStartPoint;
	}
	
	/// <summary>
	/// 単体読み込み用スローダー
	/// </summary>
	public abstract class SimpleScrollLoader<T> : MonoBehaviour
	{
		public bool IsLoadComplete { get; protected set; } = false;
		/// <summary>
		/// Subclasses set IsLoadComplete when their loading is done.
		/// </summary>
		abstract internal IEnumerator Init();

		abstract internal IEnumerator Finish();
	}
}
namespace ChaseGame.SimpleScroll
{
	/// <summary>
	/// SimpleScroll sets Index and Number and then calls UpdateData, which subclasses implement to
	/// redraw themselves from Number. SimpleScroll reads Visible and IsSelectable to decide where a
	/// scroll may stop.
	/// </summary>
	public abstract class SimpleScrollItem : MonoBehaviour
	{		
		// 番号
		public int Index { get; set; }

		// 選択番号
		public int Number { get; set; }
		
		// 表示
		public bool Visible { get; protected set; }
		// 選択可能
		public bool IsSelectable { get; protected set; }

		// データの更新
		public abstract void UpdateData();
	}
}
