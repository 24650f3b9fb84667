using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
    public enum User
    {
        Chaser,
        Getter,
    }

    [SerializeField] private User user = User.Getter;

    public User GetUser => user;
}
