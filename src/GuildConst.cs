/*
 * Holds the guild screens' fixed codes and the tables that turn server values into icon animation
 * frames. Activity policy, guild-battle, beginner and auto-approve values each map to a frame
 * label or frame number. The EDIT_ tables turn those frame numbers back into the values used for
 * edits. The static helpers format a duration and step or name the frames of a cycling selector.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// Looking up a value outside a dictionary's keys throws KeyNotFoundException.
/// EDIT_AUTO_APPROVE_DICT covers only frames 1 and 2. GVG_ACTIVITY_DICT maps codes 0 to 3 onto
/// frames 1 to 4, so code 2 stops on frame 3.
/// </summary>
public class GuildConst {
	
		//活動方針 未設定
		public const int GUILD_ACTIVITY_NOTSET = 1;
		//活動方針 簡単
		public const int GUILD_ACTIVITY_EASY = 2;
		//活動方針 普通
		public const int GUILD_ACTIVITY_NORMAL = 3;
		//活動方針 難しい
		public const int GUILD_ACTIVITY_HARD = 4;
		
		//活動方針 LABEL 未設定
		public const string GUILD_ACTIVITY_NOTSET_LABEL = "notset";
		//活動方針 LABEL 簡単
		public const string GUILD_ACTIVITY_EASY_LABEL = "easy";
		//活動方針 LABEL 普通
		public const string GUILD_ACTIVITY_NORMAL_LABEL = "normal";
		//活動方針 LABEL 難しい
		public const string GUILD_ACTIVITY_HARD_LABEL = "hard";
		
		//ギルド対戦 未設定
		public const int GVG_ACTIVITY_NOSET = 0;
		//ギルド対戦 しない
		public const int GVG_ACTIVITY_CHILLED = 1;
		//ギルド対戦 週に1回
		public const int GVG_ACTIVITY_ONE_TIME = 2;
		//ギルド対戦 週に2回
		public const int GVG_ACTIVITY_TWO_TIME = 3;
		
		//初心者OK
		public const bool GUILD_BEGINNER_OK=true;
		//初心者NG
		public const bool GUILD_BEGINNER_NG=false;
		
		//初心者OK LABEL
		public const string GUILD_BEGINNER_OK_LABEL = "bigginerOk";
		//初心者NG LABEL
		public const string GUILD_BEGINNER_NG_LABEL = "notSet";
		
		//自動承認 OK
		public const bool AUTO_APPROVE_OK=true;
		//自動承認 NG
		public const bool AUTO_APPROVE_NG=false;
		
		//副リーダーを任命
		public const int DISPLY_VICEMASTER_APPOINT = 1;
		//新しいリーダー
		public const int DISPLY_NEW_MASTER = 2;
		//副リーダーを解任
		public const int DISPLY_VICEMASTER_REMOVE = 3;
		//強制脱退
		public const int DISPLY_FORCE_WITHDRAWAL_MASTER = 4;
		public const int DISPLY_FORCE_WITHDRAWAL_SUBMASTER = 4;
		
		//ギルド教室　一年生教室
		public const int STRUCTURE_SCHOOLROOM1=1;
		//ギルド教室　二年生教室
		public const int STRUCTURE_SCHOOLROOM2=2;
		//ギルド教室　三年生教室
		public const int STRUCTURE_SCHOOLROOM3=3;
		//ギルド教室　体育館
		public const int STRUCTURE_GYMNASIUM=4;
		//ギルド教室　美術室
		public const int STRUCTURE_ARTROOM=5;
		//ギルド教室　理科室
		public const int STRUCTURE_SCIENCEROOM=6;
		//FAVORITE 中央(メンバー共通)
		public const int GUILD_FAVORITE_CENTER = 1;
		//FAVORITE 左(メンバー共通)
		public const int GUILD_FAVORITE_LEFT = 2;
		//FAVORITE 右(メンバー共通)
		public const int GUILD_FAVORITE_RIGHT = 3;
		//衣装リスト画面デフ選択表示ポーズID
		public const int DEFAULT_POSE_ID = 11;
		
		//活動方針 辞書
		public static Dictionary< int, string > ACTIVITY_DICT = new Dictionary< int, string >
		{
		    {GUILD_ACTIVITY_NOTSET, GUILD_ACTIVITY_NOTSET_LABEL},
		    {GUILD_ACTIVITY_EASY, GUILD_ACTIVITY_EASY_LABEL},
		    {GUILD_ACTIVITY_NORMAL, GUILD_ACTIVITY_NORMAL_LABEL},
		    {GUILD_ACTIVITY_HARD, GUILD_ACTIVITY_HARD_LABEL},
		};
		
		//ギルド対戦 辞書
		public static Dictionary< int,int > GVG_ACTIVITY_DICT = new Dictionary< int,int >
		{
		    {GVG_ACTIVITY_NOSET, GUILD_ACTIVITY_NOTSET},
		    {GVG_ACTIVITY_CHILLED, GUILD_ACTIVITY_EASY},
		    {GVG_ACTIVITY_ONE_TIME, GUILD_ACTIVITY_NORMAL},
		    {GVG_ACTIVITY_TWO_TIME, GUILD_ACTIVITY_HARD},
		};
		
		//初心者OK 辞書
		public static Dictionary< bool, string > BEGINNER_DICT = new Dictionary< bool, string >
		{
		    {GUILD_BEGINNER_OK, GUILD_BEGINNER_OK_LABEL},
		    {GUILD_BEGINNER_NG, GUILD_BEGINNER_NG_LABEL},
		};
		
		//自動承認 辞書
		public static Dictionary< bool, int > AUTO_APPROVE_DICT = new Dictionary< bool, int >
		{
		    {AUTO_APPROVE_OK, GUILD_ACTIVITY_EASY},
		    {AUTO_APPROVE_NG, GUILD_ACTIVITY_NOTSET},
		};
		
		//ギルド対戦 変更用辞書
		public static Dictionary< int,int > EDIT_GVG_ACTIVITY_DICT = new Dictionary< int,int >
		{
		    {GUILD_ACTIVITY_NOTSET, GVG_ACTIVITY_NOSET},
		    {GUILD_ACTIVITY_EASY, GVG_ACTIVITY_CHILLED},
		    {GUILD_ACTIVITY_NORMAL, GVG_ACTIVITY_ONE_TIME},
		    {GUILD_ACTIVITY_HARD, GVG_ACTIVITY_TWO_TIME},
		};
		
		//自動承認 変更用辞書
		public static Dictionary< int, bool > EDIT_AUTO_APPROVE_DICT = new Dictionary< int, bool >
		{
		    {GUILD_ACTIVITY_NOTSET, AUTO_APPROVE_NG},
		    {GUILD_ACTIVITY_EASY, AUTO_APPROVE_OK},
		};
		
		/// <summary>
		/// Converts seconds to zero-padded hours and minutes, dropping leftover seconds. For
		/// example, 5430 becomes 90 minutes, then 1 hour 30 minutes, "01時間30分". A total of 100
		/// hours or more gives three hour digits.
		/// </summary>
		public static string FormatTime(int paramTime){
			int totalMinutes = paramTime / 60;
			int hours = totalMinutes / 60;
			int minutes = totalMinutes - hours * 60;
			return hours.ToString("00") + "時間" + minutes.ToString("00") + "分";
		}
		



		/// <summary>
		/// Names the frames of a selector that cycles easy, normal, hard, not set as frames 1 to 4.
		/// Any other frame gives an empty string.
		/// </summary>
		public static string GetTrandition(int currentFrame){
		    switch(currentFrame)
		    {
		        case 1:
		            return GUILD_ACTIVITY_EASY_LABEL;
		        case 2:
		            return GUILD_ACTIVITY_NORMAL_LABEL;
		        case 3:
		            return GUILD_ACTIVITY_HARD_LABEL;
		        case 4:
		            return GUILD_ACTIVITY_NOTSET_LABEL;
		    }
		    return String.Empty;
		}		

		/// <summary>
		/// Steps a 1-based frame, wrapping past maxFrame back to 1. Frame 4 of 4 gives 1, and frame
		/// 2 of 4 gives 3.
		/// </summary>
		public static int GetNextFrame(int currentFrame, int maxFrame){
		    int nextFrame = currentFrame + 1;

		    if(maxFrame < nextFrame)
		    {
		        nextFrame = 1;
		    }
		    return nextFrame;
		}

		/// <summary>
		/// Frame 1 gives the beginner-OK label and frame 2 the not-set label; any other frame gives
		/// an empty string.
		/// </summary>
		public static string GetBegginer(int currentFrame){
		    switch(currentFrame)
		    {
		        case 1:
		            return GUILD_BEGINNER_OK_LABEL;
		        case 2:
		            return GUILD_BEGINNER_NG_LABEL;
			}
		    return String.Empty;
		}
		
		
}
