using UnityEngine;
using UnityEngine.AI;

// 必要コンポーネントの列記
[RequireComponent(typeof(OffMeshLink))]
public class JumpPointOffMeshLink : MonoBehaviour
{ 
    OffMeshLink offMeshLink;

    [SerializeField]
    BigJumpPoint bigJumpPoint;

    void Start()
    {
        offMeshLink = GetComponent<OffMeshLink>();
        // The link starts active even when no jump point is assigned.
        offMeshLink.activated = true;
        if (bigJumpPoint != null)
        {
            // The link follows the jump point's enable state from then on. The handler is removed
            // on disable and added again on enable.
            bigJumpPoint.OnChangeEnable += OnChangeEnable;
        }
    }

    private void OnEnable()
    {
        if (offMeshLink != null && bigJumpPoint != null)
        {
            bigJumpPoint.OnChangeEnable += OnChangeEnable;
        }
    }

    private void OnDisable()
    {
        if (bigJumpPoint != null)
        {
            bigJumpPoint.OnChangeEnable -= OnChangeEnable;
        }
    }

    void OnChangeEnable(bool enable)
    {
        offMeshLink.activated = enable;
    }
}
