/*
 * Reports a trigger entry to its subscriber only when the entering collider is tagged Player;
 * other colliders are logged and ignored.
 */
using System;
using UnityEngine;

/**
　ヒットボックスを共通化のためにクラス化
 */
public class KurehaIssenEffectHitBox : MonoBehaviour {
    public Action<Collider> OnTriggerEnteredPlayer { get; set; }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log(string.Format("{0} OTE {1} {2}", this.GetType(), other.name, other.tag));
        if (other.tag == "Player")
        {
            Debug.Log(string.Format("{0} is Player", this.GetType()));
            this.OnTriggerEnteredPlayer?.Invoke(other);
        }
    }
}
