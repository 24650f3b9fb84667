public static class ItemCategorySupport
{
    public static string CategoryToString(ItemCategory category) => category.ToString();

    public static ItemCategory ToItemCategory(string prefix) => BaseID.GetCategory(prefix + new string('0', BaseID.IdDigits));
}
