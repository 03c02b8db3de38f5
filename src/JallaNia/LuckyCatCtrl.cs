/*
 * Runs the lucky-cat award sequence on a Fish2D. The cat is moved into a UI-layer presentation, a
 * money label counts up to a final award, and a shrink-and-yawn plays at the killer's seat before
 * coins drop and the cat returns to the fish layer. Callers supply the seat, crab sid, player id
 * and starting money through the setters, then call SetFinalAward and StartCounting. The scroll's
 * completion calls onScrollCompleted and, 1.5 seconds later, GetCountingEnd, which finishes with
 * End. The (20000, 20000) offset that SetLuckyCatLayerToUI or GetCountingEnd adds is removed by
 * SetLuckyCatLayerToFish, so these moves must stay paired.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class LuckyCatCtrl : MonoBehaviour
    {
        public Fish2D m_Fish2d;
        public GameObject LuckyCatBody;
        public GameObject GOGOParticle;
        public GameObject LightParticle;
        public GameObject LevelUpParticle;
        public SpriteLayerHandler m_SpriteLayerHandler;
        public List<GameObject> ChildObject;

        //骨頭
        public Spine.Unity.SkeletonAnimation skeletonAnimation;

        //Canvas
        [SerializeField]
        private Canvas LuckyCatCanvas;

        //玩家獲得金額
        [SerializeField]
        private Text m_MoneyText;

        /// <summary>
        /// Label position captured in Start. InitMoneyText offsets from it and GetCountingEnd
        /// restores it, so Start must run before either.
        /// </summary>
        private Vector3 OriginMoneyText;

        //參考攝影機
        private Camera m_MainCamera;

        //扭動力道
        private Vector3 CameraShakeStrengh = new Vector3(30f, 30f, 0f);

        //最終獎勵
        private double m_FinalAward;
        /// <summary>
        /// Passed with the award to DropCoins, but only when the player at the killer seat matches
        /// m_PlayerId.
        /// </summary>
        private int m_FinalOdds;

        //跳動錢幣聲音時間
        private float m_JumpMoneySoundTime = 0.05f;

        //目前捕獲的金額
        private double m_CurrentCoin = 0;

        //跳動錢幣效果
        protected Tween m_ScrollingTween = null;

        //文字跳動
        protected Tween m_JumpMoney = null;

        //數字動畫結束事件
        public Action<float> CountingEnd;

        //參與者ID
        private int m_KillerSeat;
        /// <summary>
        /// Compared with m_Fish2d.sid after the yawn; only a match kills the fish immediately.
        /// </summary>
        private int m_CrabSid;

        //玩家ID
        private int m_PlayerId;
        
        void Start()
        {
            OriginMoneyText = m_MoneyText.transform.localPosition;
        }

        public void SetLuckyCatLayerToUI()
        {
            // Adds (20000, 20000) to the position, and SetLuckyCatLayerToFish subtracts the same
            // amount. Calling either one twice in a row leaves the cat displaced.
            m_Fish2d.transform.localPosition += new Vector3(20000f, 20000f);

            // When the main player's seat is above 1 the cat is turned 180 degrees. Otherwise the
            // rotation is left alone until SetLuckyCatLayerToFish zeroes it.
            bool IsSingleShip = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() > 1;
            if (IsSingleShip)
            {
                m_Fish2d.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            }
            // Layer 5 is Unity's built-in UI layer. The body and label move there together with
            // canvas sort order 55 and the sprites' "UI" sorting layer.
            LuckyCatBody.gameObject.layer = 5;
            m_MoneyText.gameObject.layer = 5;
            LuckyCatCanvas.sortingOrder = 55;
            m_SpriteLayerHandler.SetSortOrderBase(1);
            m_SpriteLayerHandler.SetSpriteSortLayerName("UI");
        }

        public void SetLuckyCatLayerToFish()
        {
            // Removes the offset added by SetLuckyCatLayerToUI or GetCountingEnd. The sprite sort
            // settings made for the UI are not changed back here.
            m_Fish2d.transform.localPosition -= new Vector3(20000f, 20000f);
            m_Fish2d.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            LuckyCatBody.gameObject.layer = 18;
            m_MoneyText.gameObject.layer = 18;
            LuckyCatCanvas.sortingOrder = 53;
        }

        /// <summary>
        /// Sets the label's scale and horizontal offset by state. State 1 gives 0.6, state 2 gives
        /// 0.45 shifted 30 left, state 3 gives 0.4 shifted 40 left, and any other value gives 0.7.
        /// State 1 and other values leave the position untouched, so an earlier shift stays until
        /// GetCountingEnd resets it.
        /// </summary>
        public void InitMoneyText(double StartMoney, int NowState)
        {
            // The counting tween in StartCounting starts from this value.
            m_CurrentCoin = StartMoney;
            m_MoneyText.gameObject.SetActive(true);
            m_MoneyText.text = StartMoney.ToString("N0");
            float MoneyTextScale = 0.7f;

            switch(NowState)
            {
                case 1:
                    MoneyTextScale = 0.6f;
                    break;
                case 2:
                    MoneyTextScale = 0.45f;
                    m_MoneyText.transform.localPosition = OriginMoneyText + new Vector3(-30f, 0, 0);
                    break;
                case 3:
                    MoneyTextScale = 0.4f;
                    m_MoneyText.transform.localPosition = OriginMoneyText + new Vector3(-40f, 0, 0);
                    break;
            }

            SetMoneyTextScale(MoneyTextScale);
        }

        public void SetPlayerID(int PlayerID)
        {
            m_PlayerId = PlayerID;
        }

        public void SetKillerSeat(int KillerSeat, int CrabSid)
        {
            m_KillerSeat = KillerSeat;
            m_CrabSid = CrabSid;
        }

        public void End()
        {
            SetLuckyCatLayerToFish();
            SetLevelUpParticle(false);
            m_MoneyText.gameObject.SetActive(false);
        }

        public void SetFinalAward(double LuckyCatAward, int LuckyCatAwardOdds)
        {
            // Resets the label's x and y scale to 1 before counting begins.
            m_MoneyText.transform.localScale = new Vector3(1f, 1f, 0.7f);
            m_FinalAward = LuckyCatAward;
            m_FinalOdds = LuckyCatAwardOdds;
            // DOTween's Kill does not fire OnComplete by default. A scroll stopped here therefore
            // never starts the end sequence.
            if (m_ScrollingTween != null)
            {
                m_ScrollingTween.Kill();
            }
        }
        
        public void StartCounting()
        {
            // Tweens m_CurrentCoin to m_FinalAward over 3 seconds, and each step goes through
            // UpdateMoney. SetFinalAward must come first, or the target is the last award set (0
            // before any).
            m_ScrollingTween = DOTween.To(() => m_CurrentCoin, UpdateMoney, m_FinalAward, 3f)
                   .OnComplete(() =>
                   {
                       m_ScrollingTween.Kill();
                       m_ScrollingTween = null;
                       onScrollCompleted();

                       // Only a scroll that landed exactly on the award schedules GetCountingEnd
                       // 1.5 seconds later.
                       if (m_CurrentCoin == m_FinalAward)
                       {
                           StartCoroutine(DelayMoveToPlayerPos(1.5f));
                       }
                   });
        }

        public void onScrollCompleted()
        {
            m_MoneyText.text = m_CurrentCoin.ToString("N0");
            // The bounce returns to the current scale. For example, 0.5 grows to 0.7 over 0.3 s
            // and shrinks back to 0.5 over 0.1 s.
            float LocalScale = m_MoneyText.transform.localScale.x;
            // m_JumpMoney stays set until the shrink finishes. Calls during the whole 0.4 s bounce
            // only refresh the text.
            if (m_JumpMoney != null)
                return;

            m_JumpMoney = m_MoneyText.transform.DOScale(LocalScale + 0.2f, 0.3f)
          .SetEase(Ease.Linear)
          .OnComplete(() => {
            
              m_MoneyText.transform.DOScale(LocalScale, 0.1f)
                     .SetEase(Ease.Linear)
                     .OnComplete(() => {
                         AudioManager.Instance.PlayOneShot("11_FortuneCat_Bounce");
                         m_JumpMoney = null;
                         SourceManager.Instance.SpawnEffect("burst_coin_large", transform.position, transform.rotation, (burst) =>
                         {
                             SourceManager.Instance.EffectDespawn(burst, 4f);
                         });

                         // Camera.main is looked up on first use and cached.
                         if (m_MainCamera == null)
                         {
                             m_MainCamera = Camera.main;
                         }

                         // Shakes the camera for 0.4 s at strength 30 on x and y, then
                         // ResetMainCameraPositionXY runs.
                         m_MainCamera.DOShakePosition(0.4f, CameraShakeStrengh, 22, 90, false)
                         .SetEase(Ease.InOutQuart)
                         .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                     });
          });
        }

        /// <summary>
        /// Waits in a coroutine on this component, so disabling it stops the wait.
        /// </summary>
        private IEnumerator DelayMoveToPlayerPos(float Delay)
        {
            yield return new WaitForSeconds(Delay);
            GetCountingEnd();
        }

        private void UpdateMoney (double Money)
        {
            m_MoneyText.text = Money.ToString("N0");
            m_CurrentCoin = Money;
            // Throttles the coin sound by frame time rather than by tween step. At 60 fps
            // (deltaTime about 0.0167) the timer runs out every third update, about 20 plays a
            // second.
            m_JumpMoneySoundTime -= Time.deltaTime;
            if (m_JumpMoneySoundTime <= 0f)
            {
                m_JumpMoneySoundTime = 0.05f;
                AudioManager.Instance.PlayOneShot("06_Kingcrab_coinjump");
            }
        }

        public void SetNumberCanvas(int fishOrder)
        {
            // Puts the number canvas and particle renderer one order above the fish, e.g. fish
            // order 10 gives 11.
            LuckyCatCanvas.sortingOrder = fishOrder + 1;
            GOGOParticle.GetComponent<Renderer>().sortingOrder = fishOrder + 1;
        }

        public void SetSkin(int State)
        {
            // States 1, 2 and 3 map to skins "3", "2" and "1" in reverse order; any other state
            // keeps the current skin.
            switch (State)
            {
                case 1:
                    skeletonAnimation.skeleton.SetSkin("3");
                    break;
                case 2:
                    skeletonAnimation.skeleton.SetSkin("2");
                    break;
                case 3:
                    skeletonAnimation.skeleton.SetSkin("1");
                    break;
            }
        }

        public void ResetPos()
        {
            LuckyCatBody.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        public void SetParticleActive(bool IsActive)
        {
            GOGOParticle.SetActive(IsActive);
        }

        public void SetLightParticleScale(int State)
        {
            float Scale = 1f;
            // State 2 scales the light particle to 1.5; every other state uses 1.
            switch(State)
            {
                case 1:
                    Scale = 1f;
                    break;
                case 2:
                    Scale = 1.5f;
                    break;
            }
            LightParticle.transform.localScale = new Vector3(Scale, Scale, Scale);
        }

        public void SetLevelUpParticle(bool IsActive)
        {
            LevelUpParticle.SetActive(IsActive);
        }

        public void SetMoneyTextScale(float size)
        {
            m_MoneyText.transform.localScale = new Vector3(size, size);
        }
        
        public void SetChildObjectLayer(int layer)
        {
            // Gives every object in ChildObject the same layer; an empty list changes nothing.
            for(int i = 0; i < ChildObject.Count; i++)
            {
                ChildObject[i].layer = layer;
            }
        }

        private void GetCountingEnd()
        {
            AudioManager.Instance.PlayOneShot("02_FortuneCat_Shrink");
            // Two timelines start together here: this shrink-then-yawn chain, and a separate
            // 3-second delayed call that closes it. The yawn therefore shows for about 2.85 s
            // after the 0.15 s shrink.
            m_Fish2d.transform.DOScale(Vector3.zero, 0.15f)
                        .OnComplete(() => {
                            //Start Yawn
                            bool IsSingleShip = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() > 1;
                            // Pullback point for the killer's seat. It is negated when the main
                            // seat is above 1, matching the 180-degree turn in
                            // SetLuckyCatLayerToUI.
                            Vector3 FishPullbackPos = MainGameHandler.Instance.GetFishPullbackPos(m_KillerSeat, 0, IsSingleShip);

                            if (IsSingleShip)
                            {
                                FishPullbackPos *= -1f;
                            }
                            
                            // Re-adds the 20000 offset so that End's subtraction lands on the
                            // pullback point.
                            m_Fish2d.transform.localPosition = FishPullbackPos + new Vector3(20000f, 20000f);
                            // Lifts the cat 100 up when the killer's seat and the main player's
                            // seat fall on opposite sides of seat 1.
                            if(IsSingleShip && m_KillerSeat <= 1)
                            {
                                m_Fish2d.transform.localPosition += new Vector3(0f, 100f);
                            }else if(!IsSingleShip && m_KillerSeat > 1)
                            {
                                m_Fish2d.transform.localPosition += new Vector3(0f, 100f);
                            }
                            m_Fish2d.transform.localScale = Vector3.one;
                            m_MoneyText.transform.localPosition = OriginMoneyText;
                            SetMoneyTextScale(0.5f);
                            m_Fish2d.SetAnimationState(EFishAnimaitonState.CATCH, true);
                            AudioManager.Instance.PlayOneShot("13_FortuneCat_Yawn");

                            // Ten 0.3 s yoyo loops pulse the label between 0.5 and 0.6 for 3 s,
                            // overlapping the closing delay.
                            m_MoneyText.transform.DOScale(0.6f, 0.3f).SetLoops(10, LoopType.Yoyo);

                            // The body overshoots to scale 2, then settles at 0.8.
                            LuckyCatBody.transform.DOScale(2f, 0.45f)
                            .SetEase(Ease.OutCubic)
                            .OnComplete(() => { LuckyCatBody.transform.DOScale(0.8f, 0.45f).SetEase(Ease.OutQuad); });

                            SourceManager.Instance.SpawnEffect("burst_coin_large_luckyCat", transform.position, transform.rotation, (burst) =>
                            {
                                SourceManager.Instance.EffectDespawn(burst, 4f);
                            });
                        });

            // Timed from the start of GetCountingEnd, not from the end of the yawn.
            DOVirtual.DelayedCall(3f, () =>
            {
                m_Fish2d.transform.DOScale(Vector3.zero, 0.15f).OnComplete(() =>
                {
                    //End Yawn
                    End();

                    if (m_MainCamera == null)
                    {
                        m_MainCamera = Camera.main;
                    }

                    m_MainCamera.DOShakePosition(0.4f, CameraShakeStrengh, 22, 90, false)
                    .SetEase(Ease.InOutQuart)
                    .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

                    // Coins drop only if a player sits at the killer seat and that player's id
                    // equals the one given to SetPlayerID.
                    ValriZo.Player player = ValriZo.GameClient.Instance.getGameSystem().getPlayer(m_KillerSeat);
                    if (player != null && player.id == m_PlayerId)
                    {
                        bool IsSingleShip = ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat() > 1;
                        Vector3 Pos = transform.position;

                        // Mirrors the drop point the same way the pullback point is mirrored.
                        if(IsSingleShip){Pos *= -1;}

                        DropItemManager.Instance.DropCoins(m_FinalOdds, m_FinalAward, 0, m_KillerSeat, Pos, -1, -1, 0, 0.0f, -1);
                    }

                    // Checks the fish is still the crab recorded by SetKillerSeat before killing
                    // it.
                    if(m_Fish2d != null && m_Fish2d.sid == m_CrabSid)
                    {
                        m_Fish2d.KillImmediately();
                    }
                });
            });
        }
    }
}
