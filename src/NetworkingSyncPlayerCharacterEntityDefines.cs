/*
 * Declares an empty class with only a parameterless constructor.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Win10Act.Log;

public class NetworkingSyncPlayerCharacterEntityDefines
{
    public NetworkingSyncPlayerCharacterEntityDefines()
        	{
        	}
}
