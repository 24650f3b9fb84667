/*
 * Both Unity callbacks are empty, so this component does nothing.
 */
using UnityEngine;

public class ShopRoleChange : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
