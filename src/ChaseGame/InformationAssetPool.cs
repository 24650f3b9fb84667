using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
	public class InformationAssetPool : IAssetPool<Sprite, int>, IDisposable
	{
        public List<int> m_EnableInfoid = new List<int>();

        public enum TextureType
        {
            Normal,
            Big
        }
        public IEnumerator Reload(List<UJKNET.UjkXrpcModuleTypes.SystemInformationData> informations, TextureType textureType = TextureType.Normal)
        {
            if (informations == null) yield break;
            
            foreach (var information in informations) {
            // An id already in the pool is skipped, so calling this again loads only new banners
            // and never reloads an existing one.
            if (!m_assets.ContainsKey(information.information_id)) {

            // Banners flagged as PASELI-only are loaded only when the coin status is OK or ERROR;
            // any other status skips them and leaves them out of the pool. Outside EA3 boot the
            // status is taken as OK.
            if (information.isPASELIonly)
            {
                var eaStatus = KAMUNITY.KamunityInstance.isEa3Boot ? KAMUNITY.AvsEa3Coin.Ea3EacoinGetStatus() : KAMUNITY.AvsTypes.EA3_EACOIN_STATUS.EA3_EACOIN_STATUS_OK;
                switch (eaStatus)
                {
                    case KAMUNITY.AvsTypes.EA3_EACOIN_STATUS.EA3_EACOIN_STATUS_OK:
                    case KAMUNITY.AvsTypes.EA3_EACOIN_STATUS.EA3_EACOIN_STATUS_ERROR:
                        break;
                    default:
                        continue;
                }
            }

            string fileName = null;
            string groupName = null;
            switch(textureType)
            {
                case TextureType.Normal:
                    {
                        // The id is zero-padded to three digits, so id 7 becomes
                        // "Sub/ui_information_banner_sub_007.png".
                        fileName = $"Sub/ui_information_banner_sub_{information.information_id:D3}.png";
                        groupName = "Information";
                    }
                    break;
                case TextureType.Big:
                    {
                        fileName = $"Mode/ui_information_banner_{information.information_id:D3}.png";
                        groupName = "Information";
                    }
                    break;
            }

			var operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                groupName,
				fileName
			);

			// The operation is stored before the yield, so even a failed load stays in the pool,
			// is released by Dispose and blocks a retry for that id.
			m_assets.Add(information.information_id, operation);
			yield return operation;
                if (operation.resource != null)
                {
                    // Only ids whose sprite actually loaded are listed here; a repeated Reload
                    // does not add an id twice because existing ids are skipped.
                    m_EnableInfoid.Add(information.information_id);
                }
            }
            }
		}

		public Sprite Rent(int identifier)
		{
			if (m_assets.TryGetValue(identifier, out var operation))
				return operation.resource;
			return null;
		}

		/// <summary>
		/// Releases every load operation and empties the pool, so Rent returns null afterwards
		/// until the next Reload.
		/// </summary>
		public void Dispose()
		{
			foreach (var operation in m_assets)
				operation.Value.Release();
			m_assets.Clear();
		}

		private readonly Dictionary<int, ContentsAssetLoadOperator<Sprite>> m_assets = new Dictionary<int, ContentsAssetLoadOperator<Sprite>>();
	}
}
