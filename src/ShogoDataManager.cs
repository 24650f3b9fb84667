/*
 * A lazily created singleton grants titles: each query takes the master titles not yet owned whose
 * condition holds, marks them owned and returns them, so a title is returned at most once.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.UserData;

// Gives the player the titles whose conditions are met and reports the ones given now.
public class ShogoDataManager
{
    static ShogoDataManager s_instance;
    public static ShogoDataManager Instance => s_instance ?? (s_instance = new ShogoDataManager());
    public static void DeleteInstance() { s_instance = null; }

    /// <summary>
    /// Play-count titles are met once the user's play count reaches the title's action value; the
    /// result screen runs the same check.
    /// </summary>
    public List<ShogoParam> UpdateAchieveShogoInModeSelect() { return Give(x => x.actionType == ShogoActionType.PlayCount && XrpcDataManager.Instance.UserPlay.PlayCount >= x.actionValue); }
    public List<ShogoParam> UpdataAchieveShogoInResult() { return UpdateAchieveShogoInModeSelect(); }
    public List<ShogoParam> GetPracticingShogo() { return Give(x => x.actionType == ShogoActionType.Tutorial); }

    static List<ShogoParam> Give(System.Func<ShogoParam, bool> achieved)
    {
        var possession = XrpcDataManager.Instance.PossessionData;
        // Owned titles are filtered out, so a later call returns only newly met ones.
        var titles = MasterDataManager.GetInstance().Shogo.param.Where(x => !possession.GetShogoPossession(x.id) && achieved(x)).ToList();
        titles.ForEach(x => possession.SetShogoPossession(x.id));
        return titles;
    }
}
