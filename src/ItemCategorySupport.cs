public static class ItemCategorySupport
{
    // The category's four-letter id prefix ("SKIL", "FRAG", ...), as the id readers switch on.
    public static string CategoryToString(ItemCategory category) => BaseID.MakeIdentifier(category, 0) is { Length: > 4 } id ? id.Substring(0, 4) : "";

    public static ItemCategory ToItemCategory(string prefix) => BaseID.GetCategory(prefix + new string('0', BaseID.IdDigits));
}
