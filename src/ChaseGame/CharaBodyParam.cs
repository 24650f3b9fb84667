/*
 * Body part row; its fields are those of CharaAccessoryParam.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaBodyParam : CharaAccessoryParam
    {
    }
}
