/*
 * Foot part model: the shared possession filters key on each row's id and seriesId.
 */
namespace ChaseGame
{
    public class CharaFootModel : AccessaryModel<CharaFootParam, CharaFootEquipParam>
    {
        protected override string Id(CharaFootParam row) { return row.id; }
        protected override int SeriesId(CharaFootParam row) { return row.seriesId; }
    }
}
