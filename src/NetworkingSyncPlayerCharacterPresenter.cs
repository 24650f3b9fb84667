/*
 * Forwards camera requests for the local player to the follow-camera event hub, which is found in
 * the scene on first use and cached. SetTarget records the client entry number that the warp-based
 * look-forward reset later compares against.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Win10Act.Log;

public class NetworkingSyncPlayerCharacterPresenter:MonoBehaviour, IOutputNetworkingSyncPlayerCharacter {
	private FollowCameraEvent cameraEventInstance = null;
	private int clientEntryNumber { get; set; }

	/// <summary>
	/// Looked up once with FindObjectOfType; later calls reuse the cached hub.
	/// </summary>
	private FollowCameraEvent followCameraEvent {
		get {
			if (cameraEventInstance == null) {
				var networkingEventHub = FindObjectOfType<NetworkingEventHub>();
				cameraEventInstance = networkingEventHub.FollowCameraEventHub;
			}
			return cameraEventInstance;
		}
	}

	/// <summary>カメラにプレイヤーのセット</summary>
	/// <param name="player">プレイヤー</param>
	public void SetTarget(int entryNumber, IBattlePlayerUnit player, IClientDanger clientStatus) {
		this.clientEntryNumber = entryNumber;
		followCameraEvent.CameraStart?.Invoke(player, clientStatus);
		Debug.Log($"{this.GetType()} SetTarget en:{entryNumber} {followCameraEvent.CameraStart}");
	}

	/// <summary>
	/// Resets the view only for the local entry after a successful warp.
	/// </summary>
	public void OnCameraLookForwardReset(int entryNumber, IWarpPointPlayer.State wppState)
	{
		Debug.Log($"{this.GetType()} WarpPoint.State en:{entryNumber} {wppState}");
		if( this.clientEntryNumber == entryNumber && wppState == IWarpPointPlayer.State.SUCCESS ) {
			followCameraEvent.LookCharacterForward.Invoke();
		}
	}
	public void OnCameraLookForwardReset()
	{
		followCameraEvent.LookCharacterForward.Invoke();
	}

	public void ZoomOutCamera(bool enable)
	{
		followCameraEvent.ZoomOut(enable);
	}
}
