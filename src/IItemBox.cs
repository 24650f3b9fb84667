using UnityEngine;

public interface IItemBox
{
    int BoxId { get; set; }
    Transform Transform { get; }
}
