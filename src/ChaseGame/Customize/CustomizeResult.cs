namespace ChaseGame.Customize
{
  /// <summary>
  /// 購入時の所持GPCEチェック用enum
  /// </summary>
  public enum CustomizeResult
  {
    /// <summary>
    /// This is the only member, with value 0, so default(CustomizeResult) is NON.
    /// </summary>
    NON, // 非所持商品だった
  }
}
