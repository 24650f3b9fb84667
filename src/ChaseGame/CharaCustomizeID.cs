/*
 * Checks whether an id's category, as read by BaseID, is one of the five dress-up part categories.
 */
namespace ChaseGame
{
    // Dress-up part ids (HEAD/BODY/SHOE/OTHR/WEPN + 8 digits).
    public static class CharaCustomizeID
    {
        public static bool IsValidFormat(string id)
        {
            // Every category other than the five listed below returns false.
            switch (BaseID.GetCategory(id))
            {
                case ItemCategory.HeadAcc:
                case ItemCategory.Body:
                case ItemCategory.Foot:
                case ItemCategory.Others:
                case ItemCategory.Weapon:
                    return true;
                default:
                    return false;
            }
        }
    }
}
