using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaDataParam
    {
        public int charaID;
        public bool isEnable;
        public bool isDefault;
        public int visiblePriority;
        public string name;
        public string oniName;
        public string nameFurigana;
        public string oniNameFurigana;
        public string hitoProfile;
        public string oniProfile;
        public string hitoCv;
        public string oniCv;
        public string hitoCopyright;
        public string oniCopyright;
        public string kakeraName;
        public int needKakeraNum;
        /// <summary>
        /// Both arrays start empty rather than null; AbilityModel searches abilityIDs.
        /// </summary>
        public int[] skillIDs = new int[0];
        public int[] abilityIDs = new int[0];
        /// <summary>
        /// Default dress-up part ids for each role; only the oni role has a weapon slot.
        /// </summary>
        public string defaultHitoHeadAccID;
        public string defaultHitoBodyAccID;
        public string defaultHitoFootAccID;
        public string defaultHitoOthersAccID;
        public string defaultOniHeadAccID;
        public string defaultOniBodyAccID;
        public string defaultOniFootAccID;
        public string defaultOniOthersAccID;
        public string defaultOniWeaponAccID;
        /// <summary>
        /// Dress-up and emotes are allowed unless a row turns them off; CharaDataModel reads these
        /// four flags.
        /// </summary>
        public bool hitoDressUp = true;
        public bool oniDressUp = true;
        public bool hitoEmote = true;
        public bool oniEmote = true;
    }
}
