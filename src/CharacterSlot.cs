/// <summary>
/// Slots in which CharacterLoader keeps one model set each, from battle roles to UI previews.
/// </summary>
public enum CharacterSlot
{
    Player,
    Ally1,
    Ally2,
    Enemy1,
    Enemy2,
    Enemy3,
    Player2,
    CUSTOMIZE,
    EventUI,
    HitoUI,
    PreviewModelAsset,
    RESULT_SCENE,
}
