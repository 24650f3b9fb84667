/*
 * Body part model: the shared possession filters key on each row's id and seriesId.
 */
namespace ChaseGame
{
    public class CharaBodyModel : AccessaryModel<CharaBodyParam, CharaBodyEquipParam>
    {
        protected override string Id(CharaBodyParam row) { return row.id; }
        protected override int SeriesId(CharaBodyParam row) { return row.seriesId; }
    }
}
