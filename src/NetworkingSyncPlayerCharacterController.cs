/*
 * Has no behaviour of its own and only exposes a settable use case.
 */
using UnityEngine;

public class NetworkingSyncPlayerCharacterController : MonoBehaviour
{
    // このスクリプトの外から注入されるパラメータであるユースケース
    public IInputNetworkingSyncPlayerCharacter UseCase { get; set; }
}
