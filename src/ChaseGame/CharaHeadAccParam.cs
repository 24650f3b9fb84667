/*
 * Head accessory row; its fields are those of CharaAccessoryParam.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaHeadAccParam : CharaAccessoryParam
    {
    }
}
