/*
 * Master row for one emote: its id, name, description and icon path.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class EmoteParam
    {
        public int id;
        public string name;
        public string description;
        public string icon_path;
    }
}
