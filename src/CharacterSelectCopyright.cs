using UnityEngine;


/// <summary>
/// キャラ選択画面のゲスト時のロゴ切り替え
/// </summary>
public class CharacterSelectCopyright : MonoBehaviour
{
    [SerializeField] private Animator animator;

    void Awake()
    {

    }

    /// <summary>
    /// コピーライトを設定する
    /// </summary>
    /// <param name="copyright"></param>
    public void SetCopyright(string copyright)
    {
        // Only an exact, case-sensitive match with the non-None member name plays the in
        // animation; any other string, null included, plays out.
        if(copyright == CopyrightName.VELVOTOR.ToString())
        {
            animator.ResetTrigger("out");
            animator.SetTrigger("velvotor_in");
        }
        else {
            animator.ResetTrigger("velvotor_in");
            animator.SetTrigger("out");
        }
    }

    // 著作権名
    enum CopyrightName
    {
        None,
        VELVOTOR
    }
}
