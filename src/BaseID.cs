/*
 * Parses and builds item identifiers made of four capital letters and eight digits, where the
 * letters pick an item category from a fixed prefix table. Every reader first checks the id with
 * IsItemIdentifier. On failure it falls back to Invalid, an empty string or 0. MakeIdentifier goes
 * the other way, zero-padding the number after the prefix.
 */
using ChaseGame;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public static class BaseID
{
    public const int IdDigits = 8;

    /// <summary>
    /// WEPN and WEAP both map to Weapon, so the reverse lookup in MakeIdentifier takes whichever of
    /// the two the dictionary yields first.
    /// </summary>
    static readonly Dictionary<string, ItemCategory> s_Prefixes = new Dictionary<string, ItemCategory>
    {
        { "HEAD", ItemCategory.HeadAcc }, { "BODY", ItemCategory.Body }, { "SHOE", ItemCategory.Foot },
        { "OTHR", ItemCategory.Others }, { "WEPN", ItemCategory.Weapon }, { "SKIL", ItemCategory.Skill },
        { "ABIL", ItemCategory.Ability }, { "EMOT", ItemCategory.Emote }, { "CHAT", ItemCategory.Chat },
        { "SHOG", ItemCategory.Title }, { "BGMU", ItemCategory.CD }, { "CHAR", ItemCategory.Character },
        { "FRAG", ItemCategory.CharacterKakera }, { "CONS", ItemCategory.ConsumableItem }, { "WEAP", ItemCategory.Weapon }, { "GEAR", ItemCategory.Gear },
        { "MEDL", ItemCategory.Medal }, { "TRPH", ItemCategory.Trophy },
    };

    static readonly Regex s_Pattern = new Regex("^[A-Z]{4}[0-9]{8}$");

    public static bool IsItemIdentifier(this string id) => id != null && s_Pattern.IsMatch(id) && s_Prefixes.ContainsKey(id.Substring(0, 4));

    public static ItemCategory GetCategory(this string id) => IsItemIdentifier(id) ? s_Prefixes[id.Substring(0, 4)] : ItemCategory.Invalid;

    public static bool IsKakera(this string id) => GetCategory(id) == ItemCategory.CharacterKakera;

    public static string GetItemId(this string id) => IsItemIdentifier(id) ? id.Substring(4) : "";

    /// <summary>
    /// Eight digits always fit in an int, so the parse cannot overflow. For example, HEAD00000042
    /// gives 42.
    /// </summary>
    public static int GetItemIdNo(this string id) => IsItemIdentifier(id) ? int.Parse(id.Substring(4)) : 0;

    public static string MakeIdentifier(ItemCategory category, int id)
    {
        var prefix = s_Prefixes.FirstOrDefault(p => p.Value == category).Key;
        // D8 pads to eight digits, so Gear 5 gives GEAR00000005. A negative id or one with more
        // than eight digits produces a string that IsItemIdentifier rejects. A category with no
        // prefix yields an empty string.
        return prefix == null ? "" : prefix + id.ToString("D" + IdDigits);
    }

    /// <summary>
    /// A string id that does not parse as an int gives an empty identifier.
    /// </summary>
    public static string MakeIdentifier(ItemCategory category, string id) => int.TryParse(id, out var no) ? MakeIdentifier(category, no) : "";

    public static string GetIdentifier(GameConstants.Gear gear) => MakeIdentifier(ItemCategory.Gear, (int)gear);
}
