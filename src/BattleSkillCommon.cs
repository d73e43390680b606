/*
 * Splits a packed target code into side and position: 205 gives side 2 and position 5.
 */
using UnityEngine;

public static class BattleSkillCommon
{
	private const int TargetSide_BaseNumber = 100;

	public static int GetTargetSide(int target)
	{
		return target / TargetSide_BaseNumber;
	}

	public static int GetTargetPosition(int target)
	{
		return target % TargetSide_BaseNumber;
	}
}
