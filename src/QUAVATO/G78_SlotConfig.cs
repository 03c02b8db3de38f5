/*
 * Two enums: the kinds of feature item a slot game awards, and the names of its animation clips,
 * numbered from 0.
 */
using ALLAVEX;

namespace QUAVATO
{
	//Feature Item Kind
	public enum G78_FeatureItemKind{

		GrandJP = 0,
		MajorJP,
		MinorJP,
		FreeGame,
		FreeSpin,
		Multiplier,
		Wild,
		/// <summary>
		/// None is 999, set apart from the implicit run of GrandJP 0 through Wild 6.
		/// </summary>
		None = 999
	}

	public enum G78_AnimationClipName{
		ArrowInto = 0,
		ArrowLoop,
		ArrowExit,
		FeatureItemPrepareTrigger,
		FeatureItemLoop,
		JPAwardAppear,
		MultiplierAppear,
		MultiplierDisappear,
		AddFreeSpinAppear,
		AddFreeSpinDisappear,
        FreeGameSceneChange
	}
}
