/*
 * Others equip row; all of its fields come from CharaEquipParam.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaOthersEquipParam : CharaEquipParam
    {
    }
}
