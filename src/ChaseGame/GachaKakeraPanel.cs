/*
 * Fills one fragment panel. Init starts an asynchronous load of the character's fragment icon,
 * takes the fragment name from master data, and shows the owned and needed counts through
 * ReplaceToWideNumber. The load handle is kept so OnDestroy can release it, and the icon appears
 * only after the load completes.
 */
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;
using TMPro;
using UnityEngine.UI;

namespace ChaseGame
{
    public class GachaKakeraPanel : MonoBehaviour
    {
        const string GACHA_ASSET_CATEGORY = "Gacha";
        const string GACHAITEM_ASSET_CATEGORY = "GachaItem";

        private ContentsAssetLoadOperator<Sprite> m_KakeraSpriteAsset;

        public void Init(int charaID, int haveNum, int needNum)
        {
            // The character ID is padded to three digits, so ID 12 gives ui_kakera_icon_012.png.
            string spriteFilePath = $"Textures/KakeraIcon/ui_kakera_icon_{charaID:D3}.png";
            m_KakeraSpriteAsset = ContentsAssetLoader.LoadUIAsset<Sprite>(GACHA_ASSET_CATEGORY , spriteFilePath);
            m_KakeraSpriteAsset.completed += delegate (CallbackReceiver<object, Sprite> _obj)
            {
                transform.Find("icon").GetComponent<Image>().sprite = _obj.result2;
            };

            CharaDataParam charaDataParam = MasterDataManager.GetInstance().CharaData.GetCharaData(charaID);

            TextMeshProUGUI charaName = transform.Find("chara_name").GetComponent<TextMeshProUGUI>();
            charaName.text = charaDataParam.kakeraName;

            TextMeshProUGUI pointGet = transform.Find("point_get").GetComponent<TextMeshProUGUI>();
            // Both counts use the "D" format before they are converted, so 5 is shown as the
            // converted form of "5".
            pointGet.text = CGPUtility.ReplaceToWideNumber(haveNum, "D");

            TextMeshProUGUI pointBase = transform.Find("point_base").GetComponent<TextMeshProUGUI>();
            pointBase.text = CGPUtility.ReplaceToWideNumber(needNum, "D");
        }

        private void OnDestroy()
        {
            if (m_KakeraSpriteAsset != null)
            {
                m_KakeraSpriteAsset.Release();
                m_KakeraSpriteAsset = null;
            }
        }
    }
}
