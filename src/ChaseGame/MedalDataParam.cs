/*
 * Serializable medal row: id, name, exp, texture name, condition text and a value.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class MedalDataParam
    {
        public string medalID;
        public string name;
        public int exp;
        public string textureName;
        public string condition;
        public float value;
    }
}
