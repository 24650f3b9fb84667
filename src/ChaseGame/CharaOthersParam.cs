/*
 * Others part row, which adds an effect and its parameter string.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaOthersParam : CharaAccessoryParam
    {
        public SpecialEffect effect;
        public string effectParam;
    }
}
