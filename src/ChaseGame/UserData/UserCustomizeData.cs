/*
 * Player settings and selections, exposed through plain getters and setters. SetDefaultData resets
 * everything to the field initializer values except the name and the rename count.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class UserCustomizeData
    {
        public string Name = "";
        public int ChangeNameCount;
        /// <summary>
        /// A new record starts with character 1 selected and BGM 101.
        /// </summary>
        public int SelectCharacterID = 1;
        public GameConstants.Mode SelectMode;
        public int SelectFloorID;
        public int SelectBGM = 101;
        public int SelectDressSortType;
        public int SelectDressSortOrderType;
        public long ReadLatestInformationVersion;
        public ResultShowMode ResultShow;
        public int practiceCpuLevel;
        public string practiceStage = "";
        public bool practiceFirstOni;
        public bool hideNameRanking, hideNameBattleMyself, hideNameBattleMember;
        /// <summary>
        /// Volume starts at 10 and sensitivity at 5. Their setters store whatever value they are
        /// given.
        /// </summary>
        public int headphoneVolume = 10, cameraSensitivity = 5;
        public bool cameraReverseVertical, cameraReverseHorizontal, cameraAutoCamera, sameTeamMatching = true, autoChangeSkill;
        /// <summary>
        /// These three toggles start as true, and SetDefaultData returns them to true.
        /// </summary>
        public bool matchingEmoteOpen = true, matchingTipsOpen = true, matchingBGMOpen = true;

        /// <summary>
        /// The tuple order is CPU level, stage, first-oni flag, matching the argument order of
        /// SetPracticeModeParameter.
        /// </summary>
        public (int, string, bool) SelectPracticeModeParameter => (practiceCpuLevel, practiceStage, practiceFirstOni);

        public void SetDefaultData()
        {
            var name = Name;
            var count = ChangeNameCount;
            // Json.NET serializes a freshly constructed instance and populates this object from
            // it. This writes each serialized member's initializer value back into this object.
            // The name and count were saved beforehand and are restored after, so a reset keeps
            // them.
            Newtonsoft.Json.JsonConvert.PopulateObject(Newtonsoft.Json.JsonConvert.SerializeObject(new UserCustomizeData()), this);
            Name = name;
            ChangeNameCount = count;
        }

        /// <summary>
        /// Every call increments the rename count, including a call that sets the same name again.
        /// </summary>
        public void SetName(string name) { Name = name; ChangeNameCount++; }
        public void SetSelectCharacterID(int id) => SelectCharacterID = id;
        public void SetSelectMode(GameConstants.Mode mode) => SelectMode = mode;
        public void SetSelectFloorID(int id) => SelectFloorID = id;
        public void SetSelectBGM(int id) => SelectBGM = id;
        public void SetSelectDressSortType(int type) => SelectDressSortType = type;
        public void SetSelectDressSortOrderType(int type) => SelectDressSortOrderType = type;
        /// <summary>
        /// Stores all three practice values together; SelectPracticeModeParameter reads them back
        /// as one tuple.
        /// </summary>
        public void SetPracticeModeParameter(int cpuLevel, string stage, bool firstOni)
        {
            practiceCpuLevel = cpuLevel;
            practiceStage = stage;
            practiceFirstOni = firstOni;
        }
        public bool GetHideNameRanking() => hideNameRanking;
        public void SetHideNameRanking(bool state) => hideNameRanking = state;
        public bool GetHideNameBattleMyself() => hideNameBattleMyself;
        public void SetHideNameBattleMyself(bool state) => hideNameBattleMyself = state;
        public bool GetHideNameBattleMember() => hideNameBattleMember;
        public void SetHideNameBattleMember(bool state) => hideNameBattleMember = state;
        public int GetHeadphoneVolume() => headphoneVolume;
        public void SetHeadphoneVolume(int volume) => headphoneVolume = volume;
        public int GetCameraSensitivity() => cameraSensitivity;
        public void SetCameraSensitivity(int speed) => cameraSensitivity = speed;
        public bool GetCameraReverseVertical() => cameraReverseVertical;
        public void SetCameraReverseVertical(bool flag) => cameraReverseVertical = flag;
        public bool GetCameraReverseHorizontal() => cameraReverseHorizontal;
        public void SetCameraReverseHorizontal(bool flag) => cameraReverseHorizontal = flag;
        public bool GetCameraEnableAutoCamera() => cameraAutoCamera;
        public void SetCameraEnableAutoCamera(bool flag) => cameraAutoCamera = flag;
        public bool GetSameTeamMatching() => sameTeamMatching;
        public void SetSameTeamMatching(bool flag) => sameTeamMatching = flag;
        public bool GetAutoChangeSkill() => autoChangeSkill;
        public void SetAutoChangeSkill(bool flag) => autoChangeSkill = flag;
        public bool IsMatchingEmoteOpen() => matchingEmoteOpen;
        public bool IsMatchingTipsOpen() => matchingTipsOpen;
        public bool IsMatchingBGMOpen() => matchingBGMOpen;
    }
}
