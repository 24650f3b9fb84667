// Stand-in for the cabinet's coin mech library (CreditManager): credits per slot, only from a test's own InsertCoin/AddService call; free play from the operator settings.
using System;
using UnityEngine;
using TestModeSkeleton;

public class CreditManager : MonoBehaviour
{
    public enum SlotIndex { Slot0 }

    // coin: credits bought with coins; service: credits given with the service button.
    public class Slot
    {
        public ulong coin, service;
        internal int pendingCoins;
    }

    public struct TransInfo { public int coin2credit, up2credit; }

    readonly Slot[] slots = { new Slot() };

    public event Action<SlotIndex, int> AddCoinCallback;
    public event Action<SlotIndex, int> AddServiceCallback;

    static CreditManager instance;

    public static CreditManager Instance
    {
        get
        {
            if (instance) return instance;
            instance = FindObjectOfType<CreditManager>();
            if (instance) return instance;
            instance = new GameObject("CreditManager").AddComponent<CreditManager>();
            DontDestroyOnLoad(instance.gameObject);
            return instance;
        }
    }

    public static bool IsFreePlay() => CabinetManager.Coin.Data.FreePlay == CabinetDef.CoinOptionsDef.FreePlay.ON;

    // coin2credit coins buy up2credit credits.
    public static TransInfo GetTransInfoFromTestModeValue() => new TransInfo { coin2credit = Math.Max(1, CabinetManager.Coin.Data.CoinSlot), up2credit = 1 };

    public Slot GetSlot(SlotIndex index) => slots[(int)index];

    public void InsertCoin(int coins, SlotIndex index = SlotIndex.Slot0)
    {
        var s = GetSlot(index);
        var info = GetTransInfoFromTestModeValue();
        s.pendingCoins += coins;
        s.coin += (ulong)(s.pendingCoins / info.coin2credit * info.up2credit);
        s.pendingCoins %= info.coin2credit;
        AddCoinCallback?.Invoke(index, coins);
    }

    public void AddService(int credits, SlotIndex index = SlotIndex.Slot0)
    {
        GetSlot(index).service += (ulong)credits;
        AddServiceCallback?.Invoke(index, credits);
    }

    // Takes credits, service credits first; false (nothing taken) when the slot holds fewer.
    public bool Consume(int credits, SlotIndex index = SlotIndex.Slot0)
    {
        var s = GetSlot(index);
        if (credits < 0 || s.coin + s.service < (ulong)credits) return false;
        ulong fromService = Math.Min(s.service, (ulong)credits);
        s.service -= fromService;
        s.coin -= (ulong)credits - fromService;
        return true;
    }
}
