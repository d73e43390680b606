/*
 * Story categories with codes one to four; zero is unnamed.
 */
using UnityEngine;

public enum STORY_CATEGORY
{
	CATEGORY_MAIN 	=  1,
	CATEGORY_KIZUNA	=  2,
	CATEGORY_SPECIAL = 3,
	CATEGORY_INTRO  = 4
};
