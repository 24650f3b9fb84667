/*
 * Tags a scene object as a respawn spot for Chaser or Getter, defaulting to Getter.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
    public enum User
    {
        Chaser,
        Getter,
    }

    [SerializeField] internal User user = User.Getter;

    public User GetUser => user;
}
