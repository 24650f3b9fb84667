namespace ChaseGame
{
  namespace Tutorial
  {
    /// <summary>
    /// チュートリアルの各フェーズ
    /// </summary>
    public enum TutorialPhase
    {
      /// <summary>
      /// The numbers in these comments equal the implicit values, so inserting a member shifts
      /// every later value and leaves the comments stale.
      /// </summary>
      Introduction_In,        // 0 はじめるパネルから開始
      Introduction_CutIn,     // 1 カットイン
      Introduction_Main,      // 2 チュートリアルはじめがき
      Introduction_Comic,     // 3 マンガ
      Introduction_End,       // 4 はじめのチュートリアルから終了

      /// <summary>
      /// Phases are grouped in order by step. Introduction covers 0 to 4, Basic 5 to 13, the oni
      /// part 14 to 21, the hito part 22 to 28, and Finish 29.
      /// </summary>
      BasicAction_In,         // 5 とうじょうじんぶつしょうかいから開始
      BasicAction_Camera,     // 6 移動操作 カメラを使おう
      BasicAction_CameraForward, // 7 プレイヤーを向いておこう
      BasicAction_Fingering,  // 8 移動操作 フィンガリング操作
      BasicAction_Walk,       // 9 移動操作 移動
      BasicAction_Jump,       // 10 移動操作 ジャンプ
      BasicAction_Sliding,    // 11 移動操作 スライディング
      BasicAction_Dash,       // 12 移動操作 ダッシュ
      BasicAction_End,        // 13 もうさくせんに付属しているUIを閉じて終了

      ExplainRule_RuleIn,         // 14 もうさくせんから開始
      ExplainRule_HitoRoleChange, // 15 ひと役に変わって操作
      ExplainRule_OniIn,          // 16 おに役に変わって操作
      ExplainRule_Attack,         // 17 おに　こうげき
      ExplainRule_Skill1,         // 18 おに　とくしゅスキル１
      ExplainRule_Skill2,         // 19 おに　とくしゅスキル２
      ExplainRule_FreeAttack,     // 20 おに 自由に操作
      ExplainRule_OniOut,          // 21 おに役チュートリアル終了
      ExplainRule_HitoRuleIn,     // 22 ひと　役割りのはじまり
      ExplainRule_HitoGetItem,    // 23 ひと　アイテム取得
      ExplainRule_HitoUseItem,    // 24 ひと　アイテム使用
      ExplainRule_HitoCheckPoint, // 25 ひとチェックポイント
      ExplainRule_HitoChargePoint,// 26 ひとチャージポイント
      ExplainRule_HitoEscape,     // 27 ひとエスケープ
      ExplainRule_End,            // 28 やくわりせつめいしゅうりょう

      Tutorial_Finish,   // 29 チュートリアル終了過程
      // Names from an older phase list, pointing at the phases that replaced them.
      HitAndAway_LookAround = ExplainRule_OniIn, HitAndAway_Attack = ExplainRule_Attack, HitAndAway_Ready = ExplainRule_OniOut,
      Skill_Desiran_Bird = ExplainRule_Skill1, Skill_Ichijiku_Desk = ExplainRule_Skill2, ExplainRule_Skill = ExplainRule_FreeAttack,
      ExplainRule_Dash = BasicAction_Dash, HumanMove_Chair1 = BasicAction_Walk, HumanMove_Chair3 = BasicAction_Sliding,
      Dying = ExplainRule_RuleIn, ExplainRule_Step = BasicAction_Dash, ExplainRule_DeviceClear = ExplainRule_RuleIn,
      ExplainRule_Specification = ExplainRule_RuleIn, ExplainRule_TeamPost = ExplainRule_RuleIn, ExplainRule_Stun = ExplainRule_End,
      ExplainRule_BreakItem = ExplainRule_HitoRuleIn, ExplainRule_SkillItem = ExplainRule_HitoEscape, ExplainRule_ItemTutorialEnd = ExplainRule_HitoUseItem,
      ExplainRule_PostBoss = ExplainRule_HitoRuleIn, ExplainRule_StageClear = ExplainRule_End,

      /// <summary>
      /// Set explicitly to -1 so that it never collides with a phase value.
      /// </summary>
      Error = -1,              // エラー
    }

    /// <summary>
    /// チュートリアルの時のステップ
    /// </summary>
    public enum TutorialStep
    {
      /// <summary>
      /// Introduction is 0, so it is the default step.
      /// </summary>
      Introduction,
      Basic,
      Oni,
      Hito,
      Finish,
    }

    /// <summary>
    /// 操作できないフェーズの種類
    /// </summary>
    public enum UncontrolableType
    {
      /// <summary>
      /// Non is 0, so it is the default.
      /// </summary>
      Non,
      InStart,    // フェーズスタートに呼ばれる関数なかで設定される
      InPhase,    // 操作回救を協力者が明示的に行う
      Unuse = Non, DuringStep = InStart,
    }

  }
}
