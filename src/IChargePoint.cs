/*
 * Charge point whose id is written through SetId and read through Id. It has a speed and enter,
 * stay and leave callbacks carrying the id and a collider. Charging sets its charging flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IChargePoint
{
    int SetId { set; }
    int Id { get; }
    float Speed { get; }
    Transform Transform { get; }
    Action<int, Collider> OnEnter { get; set; }
    Action<int, Collider> OnStay { get; set; }
    Action<int, Collider> OnLeave { get; set; }
    bool IsCharging { get; }
    void Charging(bool isCharging);
}
