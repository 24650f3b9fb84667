/*
 * Switches the stage environment and the post-process look according to the local team's role.
 * When a Volume is supplied, the constructor loads two URP Volume profiles from Resources and keys
 * them by role. Change looks up the scene's StageEnvSwitcher on every call, picks "hito" for
 * chaser and "oni" otherwise, then assigns and enables the matching profile.
 */
using ChaseGame;
using UnityEngine.Rendering;

public class NetworkingStagePresenter
{
    private StageEnvSwitcher stageEnvSwitcher;
    private Volume postProcessVol;
    private System.Collections.Generic.Dictionary<ChaseGame.GameConstants.Role, VolumeProfile> postProcessProfileDictioary;

    public NetworkingStagePresenter(StageEnvSwitcher ses, Volume vol)
    {
        stageEnvSwitcher = ses;
        postProcessVol = vol;        
        if (postProcessVol != null)
        {
            postProcessProfileDictioary = new System.Collections.Generic.Dictionary<GameConstants.Role, VolumeProfile>();
            VolumeProfile getterProfile =
                UnityEngine.Resources.Load<VolumeProfile>("PostProcessProfiles/urp/GetterPPVProfile");
            // The chaser key gets the asset loaded from the GetterPPVProfile path, and the getter
            // key gets the ChaserPPVProfile asset.
            postProcessProfileDictioary.Add(GameConstants.Role.chaser, getterProfile);

            VolumeProfile chaserProfile =
                UnityEngine.Resources.Load<VolumeProfile>("PostProcessProfiles/urp/ChaserPPVProfile");
            postProcessProfileDictioary.Add(GameConstants.Role.getter, chaserProfile);
        }
    }

    public void Change(ChaseGame.GameConstants.Role teamRole)
    {
        UnityEngine.Debug.Log($"{this.GetType()} {teamRole}");
        // Looked up in the scene on each call instead of using the switcher passed to the
        // constructor. With none found, the switch is skipped.
        StageEnvSwitcher ses = UnityEngine.Object.FindObjectOfType<StageEnvSwitcher>();
        if (ses != null)
        {
            if (teamRole == GameConstants.Role.chaser)
            {
                ses.Switch("hito");
            }
            else
            {
                ses.Switch("oni");
            }
        }

        if (postProcessVol != null)
        {
            // The dictionary only has chaser and getter keys, so any other role throws
            // KeyNotFoundException here.
            postProcessVol.profile = postProcessProfileDictioary[teamRole];
            postProcessVol.enabled = true;
        }
    }
}
