/*
 * Places 3D character models over slots laid out in the UI. On Start, each slot's UI marker is
 * projected into world space once and cached as a position and scale. RegistryCharaObj stores each
 * player's hito and oni model by team and slot, PlacementCharacter stands one player's hito model
 * on its slot, and ChangePlayerRole places every registered model for a role. Each placed model is
 * turned to face the camera, and the slot's calling animator object is switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;

public class MatchingPresenter3DCharas : MonoBehaviour
{
    //--------- SerializeField ---------
    [SerializeField] private Camera FCamera;
    [SerializeField] private Transform F3DWorldBaseTransform;
    /// <summary>
    /// Each anchor needs a "match_circle" child and a "3d_position" child that has an Image.
    /// </summary>
    [SerializeField] private RectTransform[] FYoursPositions;
    [SerializeField] private RectTransform[] FEnemysPositions;
    [SerializeField] private Animator[] FYoursCallingAnimators;
    [SerializeField] private Animator[] FEnemysCallingAnimators;

    //--------- MonoBehaviour events ---------
    private void Awake()
    {

    }

    private void Start()
    {
        // Every array is sized from the inspector slot counts, so entryNumber must stay below
        // those counts in every public method.
        yoursHitoObj = new GameObject[FYoursPositions.Length];
        yoursOniObj = new GameObject[FEnemysPositions.Length];
        enemysHitoObj = new GameObject[FYoursPositions.Length];
        enemysOniObj = new GameObject[FEnemysPositions.Length];
        yoursPositions = new Vector3[FYoursPositions.Length];
        enemysPositions = new Vector3[FEnemysPositions.Length];
        yoursPositionScales = new Vector3[yoursPositions.Length];
        enemysPositionScales = new Vector3[enemysPositions.Length];

        // Both anchor arrays are read with the same index, so FEnemysPositions needs at least as
        // many entries as FYoursPositions.
        for (int i = 0; i < FYoursPositions.Length; ++i)
        {
            rectToWorldPosition(FYoursPositions[i], out yoursPositions[i], out yoursPositionScales[i]);
            rectToWorldPosition(FEnemysPositions[i], out enemysPositions[i], out enemysPositionScales[i]);
        }

        foreach (var rt in FYoursPositions)
        {
            rt.Find("3d_position").GetComponent<Image>().enabled = false;
        }
        foreach (var rt in FEnemysPositions)
        {
            rt.Find("3d_position").GetComponent<Image>().enabled = false;
        }
    }

    //--------- original methods ---------
    public void RegistryCharaObj(MatchingEntityDefines.MatchingTeams teams, int entryNumber, MatchingEntityPlayerInfo playerInfo)
    {
        // Only stores references; nothing moves until PlacementCharacter or ChangePlayerRole runs.
        // Any team other than Yours is stored as the enemy team.
        if (teams == MatchingEntityDefines.MatchingTeams.Yours)
        {
            yoursHitoObj[entryNumber] = playerInfo.CharacterHitoGameObject;
            yoursOniObj[entryNumber] = playerInfo.CharacterOniGameObject;
        }
        else
        {
            enemysHitoObj[entryNumber] = playerInfo.CharacterHitoGameObject;
            enemysOniObj[entryNumber] = playerInfo.CharacterOniGameObject;
        }
    }

    public void PlacementCharacter(MatchingEntityDefines.MatchingTeams teams, int entryNumber, MatchingEntityPlayerInfo playerInfo)
    {
        Vector3 position = Vector3.zero;
        Vector3 positionScale = Vector3.one;
        if (teams == MatchingEntityDefines.MatchingTeams.Yours)
        {
            position = yoursPositions[entryNumber];
            positionScale = yoursPositionScales[entryNumber];
            FYoursCallingAnimators[entryNumber].gameObject.SetActive(false);
        }
        else
        {
            position = enemysPositions[entryNumber];
            positionScale = enemysPositionScales[entryNumber];
            FEnemysCallingAnimators[entryNumber].gameObject.SetActive(false);
        }
        // Points the model's forward axis from its slot toward the camera, using the camera's up
        // as up, so the model faces the viewer.
        Quaternion rotation = Quaternion.LookRotation(FCamera.transform.position - position, FCamera.transform.up);

        // Only the hito model is placed here; the oni model stays where it is.
        GameObject hito = playerInfo.CharacterHitoGameObject;
        hito.transform.SetPositionAndRotation(position, rotation);
        hito.transform.localScale = positionScale;
    }

    private void rectToWorldPosition(RectTransform rt, out Vector3 position, out Vector3 scale)
    {
        Vector3 tipPosition = (rt.Find("match_circle") as RectTransform).position;
        Vector3 screenPosition = RectTransformUtility.WorldToScreenPoint(FCamera, tipPosition);
        // WorldToScreenPoint returns a point with z = 0, so after forward * 10 is added, the z
        // passed to ScreenToWorldPoint is 10 times forward.z. For a camera looking along +Z, the
        // point lands 10 units in front of it.
        screenPosition = FCamera.ScreenToWorldPoint(screenPosition + FCamera.transform.forward * 10.0f);
        position = screenPosition;
        scale = rt.localScale;
    }

    private GameObject[] yoursHitoObj;
    private GameObject[] yoursOniObj;
    private GameObject[] enemysHitoObj;
    private GameObject[] enemysOniObj;

    private Vector3[] yoursPositions;
    private Vector3[] enemysPositions;
    private Vector3[] yoursPositionScales;
    private Vector3[] enemysPositionScales;

    public void ChangePlayerRole(ChaseGame.GameConstants.Role myRole)
    {
        GameObject[] hitos = null;
        GameObject[] onis = null;
        Vector3 pos = Vector3.zero;
        Vector3 posScale = Vector3.one;
        // Every array entry is dereferenced, so every slot must be registered first. For Oni, the
        // local hito and enemy oni models are moved to (0, 1000, 0), and the local oni and enemy
        // hito models are placed.
        if (myRole == GameConstants.Role.Oni)
        {
            foreach (var o in yoursHitoObj)
            {
                o.transform.position = Vector3.up * 1000;
            }
            foreach (var o in enemysOniObj)
            {
                o.transform.position = Vector3.up * 1000;
            }
            hitos = yoursOniObj;
            onis = enemysHitoObj;
        }
        else
        {
            // For any other role, the local oni and enemy hito models are moved away, and the
            // local hito and enemy oni models are placed.
            foreach (var o in yoursOniObj)
            {
                o.transform.position = Vector3.up * 1000;
            }
            foreach (var o in enemysHitoObj)
            {
                o.transform.position = Vector3.up * 1000;
            }
            hitos = yoursHitoObj;
            onis = enemysOniObj;
        }

        // hitos always fills the local slots and onis the enemy slots, whatever models they hold.
        for (int i = 0; i < hitos.Length; ++i)
        {
            pos = yoursPositions[i];
            posScale = yoursPositionScales[i];
            FYoursCallingAnimators[i].gameObject.SetActive(false);
            Quaternion rotation = Quaternion.LookRotation(FCamera.transform.position - pos, FCamera.transform.up);
            GameObject hito = hitos[i];
            hito.transform.SetPositionAndRotation(pos, rotation);
            hito.transform.localScale = posScale;
        }

        for (int i = 0; i < onis.Length; ++i)
        {
            pos = enemysPositions[i];
            posScale = enemysPositionScales[i];
            FEnemysCallingAnimators[i].gameObject.SetActive(false);
            Quaternion rotation = Quaternion.LookRotation(FCamera.transform.position - pos, FCamera.transform.up);
            GameObject oni = onis[i];
            oni.transform.SetPositionAndRotation(pos, rotation);
            oni.transform.localScale = posScale;
        }
    }
}
