using UnityEngine;

public class ChaseCharacterBody : MonoBehaviour, IChaseCharaBody
{
}
