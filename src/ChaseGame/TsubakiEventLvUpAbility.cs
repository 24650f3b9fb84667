/*
 * Plays an ability level-up reward. It opens the skill level-up dialog from the current level to
 * the next one and waits lvupWaitTime seconds or until a skip. It then closes the dialog and
 * grants the reward through AddReward. Last, it waits for the dialog to disappear plus half a
 * second.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame
{
    class TsubakiEventLvUpAbility : EventReward
    {
        // LVUP演出時間
        [SerializeField] float lvupWaitTime = 7f;

        public override IEnumerator Play(float wait = 10f)
        {
            var baseId = BaseID.GetItemIdNo(RewardItem);

            var possession = UserData.XrpcDataManager.Instance.PossessionData;
            var skillLevel = possession.GetSkillLevel(baseId);
            var isMaxLevel = possession.IsSkillLevelMax(baseId);

            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, true);

            // At maximum level the before and after levels are equal, so the dialog shows no
            // increase.
            skillAbilityLevelup.PassiveOpenSkill(
                baseId: baseId,
                beforeLevel: skillLevel,
                afterLevel: isMaxLevel ? skillLevel : skillLevel + 1,
                duration: lvupWaitTime);

            yield return new WaitWithCondition(
                duration: lvupWaitTime,
                predicate: () =>
                {
                    if(IsSkipRequested) { return true; }
                    return false;
                });

            UJKIO.SetBoolean(BooleanOutputType.STAFF_MESS, false);

            skillAbilityLevelup.PassiveClose();

            AddReward(RewardItem);

            yield return new WaitWhile(() => !skillAbilityLevelup.IsDisappeared);

            yield return new WaitForSeconds(0.5f);
        }

		[SerializeField] private SkillAbilityLevelupDialog skillAbilityLevelup;
    }
}
