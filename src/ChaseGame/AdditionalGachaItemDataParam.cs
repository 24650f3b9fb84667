/*
 * Master row pairing a base id with the base id of an additional item.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class AdditionalGachaItemDataParam
    {
        public string baseID;
        public string additionalItemBaseID;
    }
}
