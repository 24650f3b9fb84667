/*
 * A Unity component that only records the last environment name passed to Switch.
 */
using UnityEngine;

public class StageEnvSwitcher : MonoBehaviour
{
    public string Current { get; private set; }

    public void Switch(string env) => Current = env;
}
