using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ChaseGame
{
	/// <summary>
	/// 宝箱アクション用のマップ
	/// </summary>
	class TreasureEventDigMap : MonoBehaviour
	{
		// タッチ可能な位置
		[SerializeField]
		List<Animator> digPoints;

		// ヒットマーク
		[SerializeField]
		List<Image> digMark;

		/// <summary>
		/// 掘れない状態にする
		/// </summary>
		/// <param name="index">変更するドットの位置</param>
		public void SetBury( int index )
		{
			// Index must be inside both lists. The two lists are matched by position.
			digPoints[index].gameObject.SetActive( true );
			digMark[index].enabled = false;
		}

		/// <summary>
		/// 掘れた状態にする
		/// </summary>
		/// <param name="index">変更するドットの位置</param>
		public void SetDig( int index )
		{
			digPoints[index].gameObject.SetActive( false );
			digMark[index].enabled = true;
		}

		/// <summary>
		/// ドットを掘る演出
		/// </summary>
		/// <param name="index">掘るドットの位置</param>
		public void Dig( int index )
		{
			SetDig( index );
			CallMarkSE();
		}

		/// <summary>
		/// 処理をサブスクライブさせる
		/// </summary>
		private Action<int> ClickCallback;

		/// <summary>
		/// クリック用の処理をサブスク
		/// </summary>
		/// <param name="callback">コール先</param>
		public void Subscribe( Action<int> callback )
		{
			// Only one subscriber is kept. A new one replaces the old, and null turns clicks off.
			ClickCallback = callback;
		}

		/// <summary>
		/// オブジェクトにつけてのクリック処理
		/// </summary>
		/// <param name="index">処理を渡す際の位置</param>
		public void OnClick( int index )
		{
			// Clicks are ignored while there is no subscriber, for example between the dig and the
			// skip phase.
			if ( ClickCallback == null ) return;
			ClickCallback( index );
		}

		private void CallMarkSE()
		{
			OBLAZAAudio.PlaySfx( "SFX_SYS_INPUT1" );
		}
	}
}
