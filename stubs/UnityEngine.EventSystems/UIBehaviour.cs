// Stand-in for Unity UI's UnityEngine.EventSystems: the base behaviour of UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
