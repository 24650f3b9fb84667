/*
 * Drives a detail panel that shows one of several lists, chosen by tab buttons or by the ShowList
 * and ShowBack inputs, plus a close entry. Open and Close animate the panel. status moves from
 * CLOSE to OPEN to CLOSING, and back to CLOSE once the close animation reaches idle, when the
 * finish callback runs. SetupKakeraList rebuilds the fragment list from the character master data
 * and the player's fragment counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class GachaDetail : MonoBehaviour
{

	public enum STATUS
	{
		CLOSE,
		OPEN,
		CLOSING,
	}
	public STATUS status { get; protected set; }

	[SerializeField]
	Animator m_Animator;
	[SerializeField]
	private Button m_CloseButton;
	[SerializeField]
	private TMP_Text m_ListTitle;
	[SerializeField]
	private Animator m_CancelCursorAnimator;

	[System.Serializable]
	class ListInfo
	{
		public string title; //リスト表示のタイトル
		public Button button; //メニュー選択用ボタン
		public UnityEvent setup; //リスト切り替え時に発行するイベント
		public GameObject cursor; //カーソル画像アニメーションコントロールオブジェクト
	}
	/// <summary>
	/// One entry per list; each entry's setup event fills the list when it is chosen. The cursor
	/// runs from 0 to m_ListData.Length, and the extra index is the close entry: with three lists,
	/// 3 means close.
	/// </summary>
	[SerializeField]
	ListInfo[] m_ListData;

	// カーソル位置
	int m_Cursor;

	System.Action m_FinishCallback;

	[SerializeField]
	private RectTransform m_Content;
	[SerializeField]
	private ChaseGame.GachaKakeraPanel m_GachaKakeraPanelOrg = null;
	List<GameObject> m_ListItems = new List<GameObject>();

	void Start()
	{
		m_CloseButton.onClick.AddListener(OnClose);

		foreach (var info in m_ListData)
		{
			// Each loop iteration captures its own info, so every button calls SetupListData for
			// its own entry.
			info.button.onClick.AddListener(() => SetupListData(info));
		}
	}

	void OnDestroy()
	{
		m_CloseButton.onClick.RemoveListener(OnClose);
		foreach (var info in m_ListData)
		{
			info.button.onClick.RemoveAllListeners();
		}

		m_ListItems.Clear();
		m_FinishCallback = null;
	}

	void Update()
	{
		if (status != STATUS.OPEN) { return; }

		if (UJKIO.IsDecideTrigger())
		{
			// Decide acts only on the close entry; on a list entry it does nothing.
			if (m_Cursor == m_ListData.Length)
			{
				// 閉じる指定状態でデシジョンキーを押したので、メニューを閉じる
				Close();
			}
		}
		else if (UJKIO.IsTrigger(BooleanInputType.EaShowList))
		{
			// Forward and back move one step and stop at the ends, so the cursor stays within 0 to
			// m_ListData.Length.
			if (m_Cursor < m_ListData.Length)
			{
				++m_Cursor;
				SetupListDataFromCursor();
			}
		}
		else if (UJKIO.IsTrigger(BooleanInputType.EaShowBack))
		{
			if (m_Cursor > 0)
			{
				--m_Cursor;
				SetupListDataFromCursor();
			}
		}
    }

	public void Open(System.Action finishCallback)
	{
		// 0 is CLOSE, so opening is ignored while the panel is open or closing.
		if (status != 0) { return; }
		m_FinishCallback = finishCallback;
		m_Animator.SetBool("show", true);
		m_Cursor = 0;
		SetupListData(m_ListData[0]);
		UJKAudio.PlaySfx("SFX_SYS_INPUT1");
		status = STATUS.OPEN;
	}

	public void Close()
	{
		if (status != STATUS.OPEN) { return; }
		UJKIO.SetBoolean(BooleanOutputType.EaShowOpen, false);
		m_Animator.SetBool("show", false);
		foreach (var info in m_ListData)
		{
			info.cursor.GetComponent<Animator>().SetBool("on", false);
		}
		m_CancelCursorAnimator.SetBool("on", false);
		status = STATUS.CLOSING;
		StartCoroutine(CoCloseWait());
	}

	public void UpdateKakeraList()
	{
		if (status == STATUS.OPEN)
		{
			// Rebuilds only while the panel is open with the cursor on the first entry.
			if (m_Cursor == 0)
			{
				SetupKakeraList();
			}
		}
	}

	IEnumerator CoCloseWait()
	{
		// Checks each frame until the base layer reaches the idle state, then reports closed and
		// runs the stored callback.
		var info = m_Animator.GetCurrentAnimatorStateInfo(0);
		int idle_hash = Animator.StringToHash("Base Layer.gacha_detail_idle");
		while (info.fullPathHash != idle_hash)
		{
			yield return null;
			info = m_Animator.GetCurrentAnimatorStateInfo(0);
		}
		status = STATUS.CLOSE;
		CallbackUtil.InvokeSafety(m_FinishCallback);
	}


	void OnClose()
	{
		UJKAudio.PlaySfx("SFX_SYS_INPUT1");
		Close();
	}

	void SetupListDataFromCursor()
	{
		Debug.Log(string.Format("{0} m_Cursor : {1}", this.GetType(), m_Cursor));
		if (m_Cursor < m_ListData.Length)
		{
			SetupListData(m_ListData[m_Cursor]);
		}
		else
		{
			SetupListData(null);
		}
	}

	void SetupListData(ListInfo info)
	{
		// A list entry turns its own cursor on and all others off, sets the title and runs its
		// setup event. null turns every list cursor off and the close cursor on.
		if (info != null)
		{
			foreach (var cursor in m_ListData)
			{
				if (cursor.cursor != info.cursor)
				{
					cursor.cursor.GetComponent<Animator>().SetBool("on", false);
				}
			}
			m_CancelCursorAnimator.SetBool("on", false);
			info.cursor.GetComponent<Animator>().SetBool("on", true);
			m_ListTitle.text = info.title;
			info.setup.Invoke();
		}
		else
		{
			foreach (var info_ in m_ListData)
			{
				info_.cursor.GetComponent<Animator>().SetBool("on", false);
			}
			m_CancelCursorAnimator.SetBool("on", true);
		}
	}

	public void SetupKakeraList()
	{
		Debug.Log(string.Format("{0} SetupKakeraList", this.GetType()));
		// The template is shown while clones are made and hidden again at the end, so only the
		// clones stay visible.
		m_GachaKakeraPanelOrg.gameObject.SetActive(true);

		var charaCustomizeData = ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize;

		// 以前のリスト項目を削除する
		foreach (GameObject o in m_ListItems)
		{
			Destroy(o);
		}
		m_ListItems.Clear();

		// かけら同調表示情報一覧取得
		var kv = SystemDataManager.Instance.KakeraView;

		// キャラクターマスタの項目でループ
		var paramLst = MasterDataManager.GetInstance().CharaData.param;
		foreach (var param in paramLst)
		{
			// A character is listed only if it is enabled, released in the fragment view, not a
			// default character, not USER_CHARACTER, and needs more than zero fragments.
			if (param.isEnable && kv.IsRelease(param.charaID) && !param.isDefault && param.charaID != SystemDefine.USER_CHARACTER)
			{
				// キャラクターが現在何かけら持っているか取得する
				var cnt = charaCustomizeData.GetCharaFragment(param.charaID);
				var needCnt = param.needKakeraNum;

				// リストに項目追加
				if (needCnt > 0)
				{
					var obj = Instantiate(m_GachaKakeraPanelOrg, m_Content);

					var panel = obj.GetComponent<ChaseGame.GachaKakeraPanel>();
					obj.gameObject.SetActive(true);
					panel.Init(param.charaID, cnt, needCnt);
					m_ListItems.Add(obj.gameObject);
				}
			}
		}

		m_GachaKakeraPanelOrg.gameObject.SetActive(false);
	}
}
