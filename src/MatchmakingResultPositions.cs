/*
 * Holds the result-screen circles for the player, friends and rivals, plus spots for players who
 * did not join. It exposes their transforms as lists and routes rank, trophy and visibility calls
 * to the right circle. Friend index 0 always means the player's own circle, so friend indices are
 * offset by one in m_CircleFriends, while rival indices map directly.
 */
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

public class MatchmakingResultPositions : MonoBehaviour {
	#region インスペクタ
	[SerializeField]
	private new Camera FCamera = null;

	[SerializeField]
	private MatchmakingResultCircleObject m_CircleYour = null;

	[SerializeField]
	private MatchmakingResultCircleObject[] m_CircleFriends = null;

	[SerializeField]
	private MatchmakingResultCircleObject[] m_CircleRival = null;
	[SerializeField]
	private Transform[] m_NotJoinTransform = null;
	#endregion



	#region メンバ変数
	private Transform yourTransform = null;
	private List<Transform> friendsTransformList = null;
	private List<Transform> enemyesTransformList = null;
	private List<Transform> notjoinsTransformList = null;
	#endregion

	#region プロパティ
	public Transform YourPositionTransform { get => yourTransform; }
	public List<Transform> FriendsPositionTransformList { get => friendsTransformList; }
	public List<Transform> EnemyesPositionTransformList { get => enemyesTransformList; }
	public List<Transform> NotJoinsPositionTransformList { get => notjoinsTransformList; }
	#endregion

	void Awake() {
	}

	void OnEnable() {
		// The lists are rebuilt on each enable, so the properties return null until OnEnable has
		// run.
		yourTransform = m_CircleYour.transform;
		friendsTransformList = new List<Transform>();
		// The player's own transform comes first, so friend list index n matches the idx used by
		// SetFriendsRank and SetFriendTrophy.
		friendsTransformList.Add( yourTransform );
		for( int i = 0; i < m_CircleFriends.Length; ++i ) {
			friendsTransformList.Add( m_CircleFriends[i].transform );
		}

		enemyesTransformList = new List<Transform>();
		for( int i = 0; i < m_CircleRival.Length; ++i ) {
			enemyesTransformList.Add( m_CircleRival[i].transform );
		}

		notjoinsTransformList = new List<Transform>();
		for( int i = 0; i < m_NotJoinTransform.Length; ++i ) {
			notjoinsTransformList.Add( m_NotJoinTransform[i] );
		}
	}

	public void Camera( bool enabled , RenderTexture rt ) {
		// The texture is assigned before the camera object is switched, so the camera renders into
		// rt once active.
		FCamera.targetTexture = rt;
		FCamera.gameObject.SetActive( enabled );
	}

	public void Appear() {
		// Each circle's ShowEnable setter shows its rank badge and trophy points.
		m_CircleYour.ShowEnable = true;

		foreach( var cir in m_CircleFriends ) {
			cir.ShowEnable = true;
		}

		foreach( var cir in m_CircleRival ) {
			cir.ShowEnable = true;
		}
	}

	public void Disappear() {
		m_CircleYour.ShowEnable = false;

		foreach( var cir in m_CircleFriends ) {
			cir.ShowEnable = false;
		}

		foreach( var cir in m_CircleRival ) {
			cir.ShowEnable = false;
		}
	}

	/// <summary>
	/// Index 0 is the player's circle. For example, idx 2 goes to m_CircleFriends[1].
	/// </summary>
	public void SetFriendsRank( int idx , GameConstants.MatchingRank rank ) {
		if( idx == 0 ) {
			m_CircleYour.MatchRank = rank;
		} else {
			m_CircleFriends[idx - 1].MatchRank = rank;
		}
	}

	/// <summary>
	/// Rival indices are not offset, so idx 0 is the first rival circle.
	/// </summary>
	public void SetRivalRank( int idx , GameConstants.MatchingRank rank ) {
		m_CircleRival[idx].MatchRank = rank;
	}

	public void SetFriendTrophy( int idx , string[] ids ) {
		if( idx == 0 ) {
			m_CircleYour.SetTrophy( ids );
		} else {
			m_CircleFriends[idx - 1].SetTrophy( ids );
		}
	}

	public void SetRivalTrophy( int idx , string[] ids ) {
		m_CircleRival[idx].SetTrophy( ids );
	}
}
