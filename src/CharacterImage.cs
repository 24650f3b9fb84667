/*
 * Holds which image dataset a character picture uses, whether it shows the full body or the face,
 * and which face; IsEmpty stays true until a dataset is set.
 */
using UnityEngine;

public class CharacterImage : MonoBehaviour
{
    public enum FaceType
    {
        NORMAL,
        /// <summary>
        /// Alias of NORMAL; both compare equal.
        /// </summary>
        Normal = NORMAL,
        NormalBlink,
        NormalDamage,
        FaceDeep,
        WIN,
        LOSE,
    }

    public enum Mode
    {
        Full,
        Face,
    }

    public CharacterImageDataset dataset { get; private set; }
    public Mode mode { get; private set; }
    public FaceType faceType { get; set; }
    public bool IsEmpty => dataset == null;

    public void SetDataset(CharacterImageDataset dataset, Mode mode = Mode.Full)
    {
        this.dataset = dataset;
        this.mode = mode;
    }
}
