/*
 * Debug submenu that gives the local player a battle item. Each button passes its item type to
 * setBattleItem, which finds the player's entry number in the battle team store and sets that item
 * as possessed in the item data store. OnEnable looks up the NetworkingEventHub and attaches the
 * listeners; OnDisable drops the hub and clears them, so each enable adds one listener per button.
 */
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;
public class SubMenuItem : MonoBehaviour
{
    [SerializeField]
    private Button SpeedUpShoesButton;
    [SerializeField]
    private Button DashDrinkButton;
    [SerializeField]
    private Button KeyPowerButton;
    [SerializeField]
    private Button HighJumpFeatherButton;
    [SerializeField]
    private Button ItemWallButton;
    [SerializeField]
    private Button StealthPonchoButton;
    [SerializeField]
    private Button SmokeBallButton;
    [SerializeField]
    private Button MetamorphKeyPowerButton;
    [SerializeField]
    private Button PoisonBottleButton;

    private NetworkingEventHub eventHub;

    void Awake()
    {
    }

    void OnEnable()
    {
        // The hub is searched on each enable, so one created after the menu was first shown is
        // found next time; FindObjectOfType gives null when none exists.
        eventHub = FindObjectOfType<NetworkingEventHub>();

        SpeedUpShoesButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.SPEED_UP_SHOES));
        DashDrinkButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.DASH_DRINK));
        KeyPowerButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.KEY_POWER));
        HighJumpFeatherButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.JUMP_UP_FEATHER));
        ItemWallButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.ITEM_WALL));
        StealthPonchoButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.STEALTH_PONCHO));
        SmokeBallButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.SMOKE_BALL));
        MetamorphKeyPowerButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.METAMORPHIC_KEY_POWER));
        PoisonBottleButton.onClick.AddListener(() => setBattleItem((int)GameConstants.ItemType.POISON_BOTTLE));
    }

    void OnDisable()
    {
        eventHub = null;
        // RemoveAllListeners removes only listeners added from script, not ones set in the
        // Inspector.
        SpeedUpShoesButton.onClick.RemoveAllListeners();
        DashDrinkButton.onClick.RemoveAllListeners();
        KeyPowerButton.onClick.RemoveAllListeners();
        HighJumpFeatherButton.onClick.RemoveAllListeners();
        ItemWallButton.onClick.RemoveAllListeners();
        StealthPonchoButton.onClick.RemoveAllListeners();
        SmokeBallButton.onClick.RemoveAllListeners();
        MetamorphKeyPowerButton.onClick.RemoveAllListeners();
        PoisonBottleButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Uses the hub stored in OnEnable, so it runs only while the menu is enabled; itemId is a
    /// GameConstants.ItemType value cast to int.
    /// </summary>
    private void setBattleItem(int itemId)
    {
        var playerEntryNumber = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        eventHub.GameMasterDataAccessEventHub.GameMainDataStores.ItemDataStore.SetPlayerPossessItem(playerEntryNumber, itemId);
    }
}
