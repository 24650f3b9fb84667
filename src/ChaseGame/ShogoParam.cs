/*
 * Serializable Shogo row with a helper that builds its display name.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class ShogoParam
    {
        public int id;
        public int sortID;
        public string name;
        public string infoText;
        public string color;
        public int targetID;
        public ShogoActionType actionType;
        public int actionValue;

        public string GetColorString(ShogoVisualType type)
        {
            // DEFAULT or an empty color gives the bare name; otherwise color "#ff0000" with name
            // "X" returns "<color=#ff0000>X</color>".
            return type == ShogoVisualType.DEFAULT || string.IsNullOrEmpty(color) ? name : $"<color={color}>{name}</color>";
        }
    }
}
