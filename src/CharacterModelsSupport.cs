/*
 * Static helpers that forward to CharacterModels. The display-state overload maps SYOKO to oni and
 * every other state to hito, with no effect.
 */
using ChaseGame;
using ChaseGame.System;
using UnityEngine;

public static class CharacterModelsSupport
{
    public static void ChangeLayer(CharacterModels models, string layerName) => models.ChangeLayer(layerName);

    public static void Activate(CharacterModels models, GameConstants.Role role, bool playEffect = false) => models.Activate(role, playEffect);

    public static void Activate(CharacterModels models, CharaDispState state) =>
        models.Activate(state == CharaDispState.SYOKO ? GameConstants.Role.Oni : GameConstants.Role.Hito, false);

    // Both models take the motion, so a role switch shows the same pose.
    public static void SetMotion(CharacterModels models, string motion)
    {
        // Uses the Animator added at creation; after Dispose the null model makes this throw.
        models.HitoModel.GetComponent<Animator>().Play(motion);
        models.OniModel.GetComponent<Animator>().Play(motion);
    }
}
