using UnityEngine;

public class ItemBox : MonoBehaviour, IItemBox
{
    public int BoxId { get; set; }
    public Transform Transform => transform;
}
