/*
 * Others part model: the shared possession filters key on each row's id and seriesId.
 */
namespace ChaseGame
{
    public class CharaOthersModel : AccessaryModel<CharaOthersParam, CharaOthersEquipParam>
    {
        protected override string Id(CharaOthersParam row) { return row.id; }
        protected override int SeriesId(CharaOthersParam row) { return row.seriesId; }
    }
}
