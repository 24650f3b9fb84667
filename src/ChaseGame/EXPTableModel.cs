namespace ChaseGame
{
    // exp is the total experience needed to reach the level; level 1 needs 0.
    public class EXPTableModel : MasterModel<EXPTableParam>
    {
        public int GetExperiencePoint(int level) { return param.Find(x => x.level == level)?.exp ?? 0; }
    }
}
