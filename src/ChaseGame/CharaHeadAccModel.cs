/*
 * Head accessory model: the shared possession filters key on each row's id and seriesId.
 */
namespace ChaseGame
{
    public class CharaHeadAccModel : AccessaryModel<CharaHeadAccParam, CharaHeadAccEquipParam>
    {
        protected override string Id(CharaHeadAccParam row) { return row.id; }
        protected override int SeriesId(CharaHeadAccParam row) { return row.seriesId; }
    }
}
