/*
 * Master row for one BGM track: sort order, title, artist, info, icon path, and its fullBGM and
 * lastoneBGM entries.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class BGMItemParam
    {
        public int id;
        public int sortID;
        public string title;
        public string artist;
        public string info;
        public string icon_path;
        public string fullBGM;
        public string lastoneBGM;
    }
}
