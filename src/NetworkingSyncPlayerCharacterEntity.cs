/*
 * Holds the data stores handed to the data access, plus an input adapter that exposes one player's
 * synced buttons, axes and skill choice through the battle input interfaces. netInputUpdate
 * decides per game phase whether received input is copied fully, reduced to skill switching, used
 * only to reset the skill index, or cleared.
 */
using UnityEngine;
using ChaseCameraDefine;
using static ChaseGame.GameConstants;
using UnityEngine.AddressableAssets;

public class NetworkingSyncPlayerCharacterEntity
{
	public IGameMainDataStores gameMainDataStores;

	public NetworkingSyncPlayerCharacterEntity(IGameMainDataStores gmds)
	{
		gameMainDataStores = gmds;
	}
}

//CPUのデータを取得するためにInputInterfaceを継承して使う
public class NetworkingSyncPlayerInput : IChaseBattleNetInput, IChaseBattleInput
{
	public bool IsJumpButtonOn()
	{
		return isJumpButtonOn;
	}

	public bool IsSlideButtonOn()
	{
		return isSlideButtonOn;
	}

	public bool IsActionButtonOn()
	{
		return isActionButtonOn;
	}
	public bool IsSpecialButtonOn()
	{
		return isSkillButtonOn;
	}
	public bool IsDashButtonOn()
	{
		return isDashButtonOn;
	}
	public bool IsSkillChangeButtonOn()
	{
		return isSkillChangeButtonOn;
	}

	public bool IsJumpButtonPress()
	{
		return isJumpButtonPress;
	}
	public bool IsSlideButtonPress()
	{
		return isSlideButtonPress;
	}
	public bool IsActionButtonPress()
	{
		return isActionButtonPress;
	}
	public bool IsDashButtonPress()
	{
		return isDashButtonPress;
	}
	public bool IsSpecialButtonPress()
	{
		return isSkillButtonPress;
	}

	public float GetHorizontal()
	{
		return horizontal;
	}

	public float GetVertical()
	{
		return vertical;
	}

	/// <summary>
	/// Enabling is ignored; IsEnable always reports true.
	/// </summary>
	public void SetEnable(bool isEnable)
	{ }

	public bool IsEnable
	{
		get
		{
			return true;
		}
	}

	bool isJumpButtonOn = false;
	bool isSlideButtonOn = false;
	bool isActionButtonOn = false;
	bool isSkillButtonOn = false;
	bool isDashButtonOn = false;

	bool isJumpButtonPress = false;
	bool isSlideButtonPress = false;
	bool isActionButtonPress = false;
	bool isSkillButtonPress = false;
	bool isDashButtonPress = false;

	/// <summary>
	/// Only 0 or 1, taken from button 5.
	/// </summary>
	int skillIndex = 0;					// 現在のスキル
	bool isSkillChangeButtonOn = false;	// スキルが変わったかどうか

	float horizontal = 0;
	float vertical = 0;

	public ChaseGame.GameConstants.Skill CurrentSkill()
	{
		return (ChaseGame.GameConstants.Skill)skillIndex;
	}

	/// <summary>
	/// Countdown only resets the skill index and keeps every other value. The listed play and
	/// matchmaking phases copy everything, HumanFixed tracks only the skill switch, and any other
	/// phase clears all inputs.
	/// </summary>
	public void netInputUpdate(NetworkingPlayerInput pInput, GameMainPhaseDefine.Phase phase)
	{
		// インターフェイスのみ
		switch (phase)
		{
			case GameMainPhaseDefine.Phase.Countdown:
				// スキル、初期化
				skillIndex = 0;
				break;
			case GameMainPhaseDefine.Phase.Game:
			case GameMainPhaseDefine.Phase.Normal:
			case GameMainPhaseDefine.Phase.BattleOverTime:
			case GameMainPhaseDefine.Phase.BattleSuddenDeath:
			case GameMainPhaseDefine.Phase.Lobby:
			case GameMainPhaseDefine.Phase.MatchMakingZero:
			case GameMainPhaseDefine.Phase.MatchMakingEnd:
				UpdateNetInput(pInput);
				break;
			case GameMainPhaseDefine.Phase.HumanFixed:
				UpdateSkillChangeOnly(pInput);
				break;
			default:
				// 操作入力系の入力はすべて無効化
				this.disableNetInput(pInput);
				break;
		}
	}

	/// <summary>
	/// Button indices: 0 jump, 1 slide, 2 action, 3 skill, 4 dash, and 5 selects skill 1 while
	/// held. A null input clears the On flags but keeps the Press flags and axes.
	/// </summary>
	void UpdateNetInput(NetworkingPlayerInput pInput)
	{
		if (pInput == null)
		{
			isJumpButtonOn = false;
			isSlideButtonOn = false;
			isActionButtonOn = false;
			isDashButtonOn = false;
			isSkillButtonOn = false;
			isSkillChangeButtonOn = false;
		}
		else
		{
			isJumpButtonOn = pInput.IsButtonOn[0];
			isSlideButtonOn = pInput.IsButtonOn[1];
			isActionButtonOn = pInput.IsButtonOn[2];
			isDashButtonOn = pInput.IsButtonOn[4];
			isSkillButtonOn = pInput.IsButtonOn[3];
			int skillIndex = pInput.IsButtonOn[5] ? 1 : 0;
			// True only on the update where the index changes. Example: previous 0 with button 5
			// on gives index 1 and true; the next update with it still on gives false.
			isSkillChangeButtonOn = this.skillIndex != skillIndex;
			this.skillIndex = skillIndex;
			if (isSkillChangeButtonOn)
			{
				Debug.Log($"{GetType()} skill changed {this.skillIndex}");
			}

			isJumpButtonPress = pInput.IsButtonPress[0];
			isSlideButtonPress = pInput.IsButtonPress[1];
			isDashButtonPress = pInput.IsButtonPress[4];
			isActionButtonPress = pInput.IsButtonPress[2];
			isSkillButtonPress = pInput.IsButtonPress[3];

			horizontal = pInput.H;
			vertical = pInput.V;
		}
	}
	/// <summary>
	/// The other flags keep their last values; a null input changes nothing.
	/// </summary>
	void UpdateSkillChangeOnly(NetworkingPlayerInput pInput)
	{
		if (pInput != null)
		{
			int skillIndex = pInput.IsButtonOn[5] ? 1 : 0;
			isSkillChangeButtonOn = this.skillIndex != skillIndex;
			this.skillIndex = skillIndex;
			if (isSkillChangeButtonOn)
			{
				Debug.Log($"{GetType()} skill changed {this.skillIndex}");
			}
		}
	}

	/// <summary>
	/// Clears the Press flags and axes as well, so no press stays latched into later phases.
	/// </summary>
	void disableNetInput(NetworkingPlayerInput pInput)
	{
		isJumpButtonOn = false;
		isSlideButtonOn = false;
		isActionButtonOn = false;
		isDashButtonOn = false;
		isSkillButtonOn = false;
		isSkillChangeButtonOn = false;

		// 押し忘れ対応
		isJumpButtonPress = false;
		isSlideButtonPress = false;
		isDashButtonPress = false;
		isActionButtonPress = false;
		isSkillButtonPress = false;

		horizontal = 0;
		vertical = 0;
	}
}
