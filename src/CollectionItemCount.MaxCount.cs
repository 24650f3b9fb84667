/// <summary>
/// 表示する数の上限（交換通貨と同じく 9999 まで）
/// </summary>
public partial class CollectionItemCount
{
    private const int MAX_COUNT = 9999;

    private string CheckCount(int count)
    {
        // Only the top is clamped: 12345 shows "9999", while negative counts keep their sign.
        return global::System.Math.Min(MAX_COUNT, count).ToString();
    }
}
