/*
 * Serializable set of nine part ids for the hito and oni forms; Clone is shallow, but all fields
 * are immutable strings, so the copy changes independently.
 */
using System;

[Serializable]
public class CharacterModelCustomize
{
    public string idHitoHeadAcc;
    public string idHitoBody;
    public string idHitoShoes;
    public string idHitoOthers;
    public string idOniHeadAcc;
    public string idOniBody;
    public string idOniShoes;
    public string idOniOthers;
    public string idOniWeapon;

    public CharacterModelCustomize Clone() => (CharacterModelCustomize)MemberwiseClone();
}
