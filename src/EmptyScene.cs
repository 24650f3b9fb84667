/*
 * Scene on the scene stack that exits when cancel is pressed.
 */
using UnityEngine;

public class EmptyScene : SceneStackBase
{
    void Start()
    {
    }

    void Update()
    {
        if (UJKIO.IsCancelTrigger())
        {
            this.Exit();
        }
    }
}
