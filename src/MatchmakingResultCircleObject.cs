/*
 * Shows one rank badge and trophy models on a result circle. The MatchRank and ShowEnable setters
 * call ChangeModel only when the value changes. ChangeModel hides all badges, then shows the one
 * for the rank's band while the circle is shown. SetTrophy loads trophy models asynchronously
 * under the trophy points, and OnDestroy releases the loaders.
 */
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

public class MatchmakingResultCircleObject : MonoBehaviour {
	#region インスペクタ
	[SerializeField]
	private GameObject m_ObjOni = null;

	[SerializeField]
	private GameObject m_ObjS = null;

	[SerializeField]
	private GameObject m_ObjA = null;

	[SerializeField]
	private GameObject m_ObjB = null;

	[SerializeField]
	private GameObject m_ObjCD = null;

	[SerializeField]
	private Transform[] m_TrophyPpoint = null;
	#endregion

	#region メンバ変数
	private GameConstants.MatchingRank _matchRank;
	private bool _showEnable = false;
	#endregion

	#region プロパティ
	public GameConstants.MatchingRank MatchRank {
		get => _matchRank;
		set {
			// Setting the same value again does nothing, so repeated calls do not redo the badge.
			if( _matchRank != value ) {
				_matchRank = value;
				ChangeModel();
			}
		}
	}

	public bool ShowEnable {
		get => _showEnable;
		set {
			if( _showEnable != value ) {
				_showEnable = value;
				ChangeModel();
			}
		}
	}
	#endregion

	public void SetTrophy( string[] ids ) {
		var masterPrm = MasterDataManager.GetInstance().Trophy;
		int idx = 0;
		// Walks the ids from last to first, so the last id goes to point 0. For example, ids a, b,
		// c with two points put c at 0 and b at 1, then log an error for a and stop.
		for( int i = ids.Length - 1; 0 <= i; --i ) {
			if( idx < m_TrophyPpoint.Length ) {
				var id = ids[i];
				// An id missing from the trophy master loads nothing, but idx still advances, so
				// its point stays empty.
				var prm = masterPrm.param.Find( _item => _item.id.CompareTo( id ) == 0 );
				if( prm != null ) {
					var loader = ContentsAssetLoader.LoadItemModelAsset<GameObject>( prm.modelAsset );
					//読み込んでInstanceを積む
					int pos = idx;
					loader.completed += ( _res ) => {
						//モデルを置く
						if( _res.result2 != null ) {
							var go = Instantiate( _res.result2 , m_TrophyPpoint[pos] , false ) as GameObject;
						}
					};
					// Loaders are kept so that OnDestroy can release them.
					m_ModelLoaders.Add( loader );
				}
			} else {
				Debug.LogError( $"トロフィー置く場所がない idx:{idx}" );
				break;
			}
			idx++;
		}
	}

	void Awake() {
	}

	void OnEnable() {
		// Reapplies the current rank and visibility each time the object is enabled.
		ChangeModel();
	}

	void OnDestroy() {
		//モデルのReleaseを呼ぶ
		foreach( var loader in m_ModelLoaders ) {
			//モデルをInstance化して使っているため
			//シーンアンロードでモデルは消えない
			//モデルが消える前にやって
			loader.Release();
		}
		m_ModelLoaders.Clear();
	}

	void ChangeModel() {
		m_ObjOni.SetActive( false );
		m_ObjS.SetActive( false );
		m_ObjA.SetActive( false );
		m_ObjB.SetActive( false );
		m_ObjCD.SetActive( false );

		// Rank bands: up to RANK_0003 shows CD, up to 0006 shows B, up to 0009 shows A, up to 0012
		// shows S, and up to 0014 shows Oni. NONE, or any rank above 0014, shows no badge.
		if( _showEnable && _matchRank != GameConstants.MatchingRank.NONE ) {
			if( _matchRank <= GameConstants.MatchingRank.RANK_0003 ) {
				m_ObjCD.SetActive( true );
			} else if( _matchRank <= GameConstants.MatchingRank.RANK_0006 ) {
				m_ObjB.SetActive( true );
			} else if( _matchRank <= GameConstants.MatchingRank.RANK_0009 ) {
				m_ObjA.SetActive( true );
			} else if( _matchRank <= GameConstants.MatchingRank.RANK_0012 ) {
				m_ObjS.SetActive( true );
			} else if( _matchRank <= GameConstants.MatchingRank.RANK_0014 ) {
				m_ObjOni.SetActive( true );
			}
		}

		// Trophy points follow visibility only, so trophies hide with the circle whatever the
		// rank.
		foreach( var pos in m_TrophyPpoint ) {
			pos.gameObject.SetActive( _showEnable );
		}
	}

	List<ContentsAssetLoadOperator<GameObject>> m_ModelLoaders = new List<ContentsAssetLoadOperator<GameObject>>();
}
