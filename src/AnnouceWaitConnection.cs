/*
 * Shows or hides its own game object and keeps isDisplayed in step with the last Display or Hide
 * call.
 */
using UnityEngine;

public class AnnouceWaitConnection : MonoBehaviour
{
    public bool isDisplayed { get; private set; }

    public void Display()
    {
        isDisplayed = true;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        isDisplayed = false;
        gameObject.SetActive(false);
    }
}
