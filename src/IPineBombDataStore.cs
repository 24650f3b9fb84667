using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IPineBombDataStore
{
    void Init(IGameMainDataStores iGMDS);
}
