using UnityEngine;

public class DebugGachaCategoryButton : MonoBehaviour
{
}
