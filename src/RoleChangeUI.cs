/*
 * Holds one public flag, isMovieFinish, which starts true until other code changes it.
 */
using UnityEngine;

public class RoleChangeUI : MonoBehaviour
{
    public bool isMovieFinish = true;
}
