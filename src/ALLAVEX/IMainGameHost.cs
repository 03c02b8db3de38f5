using System;
using System.Collections;
using UnityEngine;

namespace ALLAVEX {
	/// <summary>
	/// The main game screen exposes this interface so that feature code can drive the spin, win
	/// display and free-game bar without a concrete type.
	/// </summary>
	public interface IMainGameHost {
        event EventHandler StartShowAwardEvent;
        event EventHandler OpenShareAwardEvent;
        event EventHandler CloseShareAwardEvent;
        event EventHandler ShowWinEffectEvent;

        void ShowScatterAward();
		void CheckChangeFakeWheel(bool _isNeed);
        void ShowGameResultUI(bool isBonusEnd, bool isFreeSpinEnd);
		void stopWheelRequest();
		void spinWheelRequest();
        void stopWheelOnTime();
		void forceWinNumAnimStop();
        void SetMaxlineStatus();
        void showResultMsg( int[] resultBuffer );
		void stopShowBingoLine();

		// show, hide 免費轉BAR
		/// <summary>
		/// show free game bar, and check if need to win quick.
		/// </summary>
		/// <param name="bVisible">If set to <c>true</c> b visible.</param>
		/// <param name="iTimes">the times of free game.</param>
		/// <param name="iTotalTimes">(OPTIONAL) When fever game happens, you should send fever times here.</param>
		void showFreeGameBar(bool bVisible, int iTimes, int iTotalTimes = -1);

		void ShowBuyCoinsMsg();
		void ShowBonusAwardAndGotoBonus();
		void closePropsWindow();
		void chooseProps(PropsInfo.PropsType chooseProps);
		GameObject getMsgShowPanel();
		void HideSymbolByWheelIndex(int iWheel, int iRow);
		void ShowSymbolByWheelIndex(int iWheel, int iRow);
		bool IsReadyToSpin();
		bool IsShowSpinResult();
		bool IsFeverProccess();
		void TutorialNext();
		void SetWinNumToZero();
		void SetRoundPresented();
        void SendShowWinEffectEvent();
        bool ShareLuck { get; set;}
		void OpenShareAwardPanel(NewAwardProcessData.ShareAwardArgs args);
		/// <summary>
		/// Calling this only builds an iterator, and nothing runs until it is started as a
		/// coroutine or stepped manually. waitingTime is the delay in seconds.
		/// </summary>
		IEnumerator FeverGameShowAward(float waitingTime);
		bool CheckFreeSpinFinished();
		bool IsMsgInfront();
		bool FreeSpinFinishedShow{get;set;}
		bool IsFirstPlayAward { get; set; }
		bool IsScatter {get;set;}
		bool IsFever {get;set;}
		bool IsBonus {get;set;}
        FeatureRemote featureRemote { get;}
        EffectManager GetEffectController { get;}
	}
}
