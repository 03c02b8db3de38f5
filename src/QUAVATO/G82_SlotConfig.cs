using ALLAVEX;

namespace QUAVATO
{
	//JP Item Result Type
	public enum G82_JackpotItemResultKind{
		/// <summary>
		/// None is 0, so an unset result is None. Grand is 1 here, unlike G106_JPType where Grand
		/// is 0.
		/// </summary>
		None = 0,
		Grand,
		Major,
		Minor,
		Mini
	}

	public enum G82_AnimationClipName{
		JackpotGameItemOpen = 0,//JP Game Oval Open
		JackpotGameItemResultAppear,//JP Game Oval Result Appear
		JackpotGameItemResultWait,//JP Game Oval Result Wait Effect
		JackpotGameItemResultFinalWait,//JP Game Oval Result Final Wait Effect
		JpackotGameAwardBoardAppear,//JP Award Board Appear
		JpackotGameAwardBoardShow,//JP Game Oval Result Final Wait Effect
		JpackotGameAwardBoardDisappear//JP Award Board Disappear
	}
}
