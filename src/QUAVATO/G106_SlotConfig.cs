namespace QUAVATO
{

	// VIEW BOARD,沒有獎勵
	public enum G106_JPBoardAnimTrigger
	{

		/// <summary>
		/// Grand to Mini are 0 to 4 in the same order as G106_JPType. The BW_ versions are 5 to 9,
		/// Multiplier is 10 and Exit is 11.
		/// </summary>
		Grand,Mega,Major,Minor,Mini,
		BW_Grand,BW_Mega,BW_Major,BW_Minor,BW_Mini,

		Multiplier,
		Exit

	}
    // JP 種類
	public enum G106_JPType
	{
	    /// <summary>
	    /// Grand is 0 and Mini is 4, matching the first five members of the board and area
	    /// triggers.
	    /// </summary>
	    Grand ,Mega ,Major , Minor , Mini
	}
	// JP AREA OPEN CLOSE
	public enum G106_JPAreaAnimTrigger
	{

		Grand,Mega,Major,Minor,Mini,
		Exit
	}
	public enum G106_FreeGameBoardAnimTrigger
	{

		Exit
	}

	public enum G106_RouletteAnimTrigger{

        LevelUp,
		Win,
		Exit,


	}

	public enum G106_BonusGameAnnounceBoardAnimTrigger
	{

		Exit
	}

	public enum G106_YouwinBoardAnimTrigger
	{

		Exit
	}


	public enum G106_WheelBlockSettingState
	{
		//MainGame:分開、FREE_GAME:Bingo
		MainGame = 0,
		FreeGame = 1,
	}

	public enum G106_GameSceneName
	{
        MainGame,
		FreeGame
	}

	public enum G106_TextAxis
	{
		Horizontal,
		Vertical
	}
	public  enum G106_RouletteItemAnimTrigger{
		// WheelBlockItem平時表演
		Win,
		// WheelBlockItem轉盤停止時的表演
		Lock

	}

	// Roullete item enum
	// bw = bonus wheel
	public enum G106_RouletteItem{
		/// <summary>
		/// none is 0, so an unset item means none. Jackpots run mini 1 to grand 5 here, the reverse
		/// of G106_JPType.
		/// </summary>
		none,mini,minor,major,mega,grand,bw_mini,bw_minor,bw_major,bw_mega,bw_grand,fg
	}
		
	public enum G106_BonusResult{
		None,FreeGame,Jackpot,JackpotAndBonusWheel
	}



	public enum G106_AudioKey
	{
		bonus_game_announce 		= 0, //BonusGame出場音效[V]
		bonus_game_wheel_in			= 1, //JP大轉盤登場音效[V]
		bonus_game_bgm				= 2, //JP大轉盤背景音樂[V]
		bonus_game_spin				= 3, //JP大轉盤轉圈時的音效[V]
		/// <summary>
		/// Numbering continues from 3, so this key is 4 and free_game_result is 28. Inserting a key
		/// shifts every later one.
		/// </summary>
		bonus_game_wheel_rotate_fast,	//JP大轉盤快速旋轉的聲音[V]
		bonus_game_wheel_rotate_slow,	//JP大轉盤慢速旋轉的聲音[V]
		bonus_game_wheel_rotate_stop,	//JP大轉盤停止旋轉的聲音
		bonus_game_wheel_hit_bonuswheel,//JP大轉盤停到Bonus Wheel[V]
		bonus_game_wheel_hit_grand,		//JP大轉盤停到Grand JP[V]
		bonus_game_wheel_hit_mega,		//JP大轉盤停到Mega JP[V]
		bonus_game_wheel_hit_mini_to_major, //JP大轉盤停到Mini、Minor、Major JP[V]
		bonus_game_wheel_hit_fg,		//JP大轉盤停到Free Game[V]
		bonus_game_bonuswheel_in,			//BonusWheel登場聲[V]
		bonus_game_bonuswheel_hit_x10,		//BonusWheel轉輪停到X10聲[V]
		bonus_game_bonuswheel_hit_x2_and_x5,//BonusWheel轉輪停到X2 or X5聲[V]
		bonus_game_bonuswheel_x10_effect,	//BonusWheel轉輪停到X10有文字表演的音效[V]
		bonus_game_bonuswheel_x2_and_x5_effect,//BonusWheel轉輪停到X2 or X5有文字表演的音效[V]
		bonus_game_bonuswheel_show_mutiplier, //BonusWheel停止後，有閃爍的聲音[V]
		bonus_game_bonuswheel_mutiplier_add,	//BonusWheel閃爍後，帶出live abonus game multiplier介面的音效[V]
		bonus_game_award_board_grand,		//JP獲得頒獎版面出現的音效(Grand)[V]
		bonus_game_award_board_mega,		//JP獲得頒獎版面出現的音效(Mega)[V]
		bonus_game_award_board_major,		//JP獲得頒獎版面出現的音效(Major)[V]
		bonus_game_award_board_minor_and_mini,//JP獲得頒獎版面出現的音效(Minor / Mini)[V]
		free_game_announce,
		free_game_bgm,
		feature_wild_stop,
		free_game_unlock_feature,  
		free_game_wild_multiplier,
		free_game_result   
	}

    internal enum G106_WildSymbolTrigger
	{
		In,
		Bingo
	}

	// WheelBlockLOGO
	public enum G106_RouletteButtonAnimTrigger{

		Idle , Click
	}

}
