/*
 * Names a few rule ids with explicit values that have gaps; casting any other int to RuleID gives
 * an unnamed value rather than an error.
 */
namespace ChaseGame.Sakasama
{
    public static class Rule
    {
        public enum RuleID
        {
            MASTER_KEY_HIT_NOTIFICATION_SET = 2,
            INTERVAL_SCORE_FRIENDLY_ADD_KEY = 3,
            INTERVAL_SCORE_ENEMY_ADD_KEY = 4,
            FULL_CHARGE_KEY_NEW = 5,
            KEY_CHARGE_COMPLETION_TIME_NOTIFICATION = 9,
            STARTING_APPEARANCE_POSITION_SETTING = 52,
            RACING_RUN_MODE = 54,
        }
    }
}
