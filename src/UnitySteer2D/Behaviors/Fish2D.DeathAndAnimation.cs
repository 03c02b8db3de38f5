/*
 * Runs a fish's death, exit, status effects and hit feedback. Kill sorts the fish by type and kind
 * and sends it down one exit route: KillKingTaco, the DoubleFish coroutine, Matryoshka shelling or
 * ActDead. KillKingTaco, DoubleFish and ActDead all set isKilled, clear frozen and paralysis, play
 * the catch animation and turn off colliders, and most routes end with a tween or delayed call
 * that runs End. Movement state is shared with the steering side through craft,
 * m_enumFishUpdateType and m_SteerForOceanKing2D.Path, so leaving path mode stops the path and
 * copies the transform into craft. unity2Cocos and cocos2Unity convert between scene and craft
 * positions, and IsAttackable and IsTargetable decide whether the fish can still be aimed at.
 */
using DG.Tweening;
using JallaNia;
using System.Collections;
using UnityEngine;
using ValriZo;
using System;
using UnitySteer2D.Behaviors;

namespace UnitySteer2D.Behaviors
{
    public partial class Fish2D : MonoBehaviour
    {
        //setforce
        public void SetForce(float force)
        {
            // Keeps the fish's own ThrustForce and the craft's copy in step, so both sides read
            // the same force.
            ThrustForce = force;
            craft.ThrustForce = force;
        }

        //恢復魚狀態
        public void CancelPathState()
        {
            // Acts only while a path drives the fish; in physics mode the call does nothing.
            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
            {
                state = enumFishState.enumFishMoving;
                m_SteerForOceanKing2D.Path.isMove = false;
                m_SteerForOceanKing2D.Path.KillSelf();
                m_enumFishUpdateType = enumFishUpdateType.enumPhysicsUpdate;
                isArmyWashStay = false;

                // Syncs craft to the transform only for an active object, so physics picks up
                // where the path left the fish; orientation is the negated z angle, e.g. z 30
                // gives -30.
                if (this.gameObject.activeInHierarchy)
                {
                    craft.vPosition = unity2Cocos(transform.position);
                    craft.fOrientation = -(transform.eulerAngles.z);
                }
            }
        }

        public void ChangePathToPhysical()
        {
            // Unlike CancelPathState, this rebuilds craft through InitCraft at the current pose
            // and thrust, and resets the motion counters and lifeTick so the physics run starts
            // fresh.
            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
            {
                m_SteerForOceanKing2D.Path.isMove = false;
                m_SteerForOceanKing2D.Path.KillSelf();
                InitCraft(unity2Cocos(this.transform.position), -(transform.eulerAngles.z),
                    ThrustForce);
                MotionState = 0;
                tick = 0.0f;
                TickUint = 0.0f;
                iTick = 0;

                lifeTick = 0.0f;

                // The new craft gets an extra added force of 1000 before physics takes over.
                craft.SetAddForce(1000);

                m_enumFishUpdateType = enumFishUpdateType.enumPhysicsUpdate;
                state = enumFishState.enumFishMoving;
            }
        }
        //被打死
        public void Kill(int KillerSeat, bool _isGetPhysics = true, float StayTime = 0.0f, float AdditionalStayTime = 0.0f,int winType = 0)
        {
            // Runs before the isKilled check, so even a repeated Kill drops a path-driven fish
            // back to physics.
            CancelPathState();

            if (!isKilled)
            {
                // The death voice plays only for the main player's own kill and only when an audio
                // manager exists; CHTanabata fish use their own set of one-shot clips.
                if (KillerSeat == GameClient.Instance.getGameSystem().getMainPlayerSeat()
                && JallaNia.AudioManager.Instance != null)
                {
                    if (type == enumFishType.enumType_CHTanabataFish)
                    {
                        CHTanabataDeadVoice();
                    }
                    else
                    {
                        DeadVoice();
                    }
                }

                if (m_FishDialogue != null)
                {
                    m_FishDialogue.End();
                }

                // King Taco fish leave through KillKingTaco and skip every step below, including
                // the particle, treasure and ActDead handling.
                if (IsKingTaco())
                {
                    KillKingTaco(KillerSeat);
                    return;
                }
        
                if (type == enumFishType.enumType_CHTanabataFish )
                {
                    m_CHTanabataFishParticle.SetActive(false);
                }

                if (type == enumFishType.enumType_Pixie)
                {
                    m_PixieFishParticleStar.SetActive(false);
                    m_PixieFishParticleMagic.SetActive(true);
                }

                // Stops a running treasure hit coroutine so it can't switch the animation back to
                // SWIM after the catch animation starts.
                if (FishRules.IsTreasureFish(SubType))
                {
                    if( m_TreasureHitCoroutine!=null )
                        StopCoroutine(m_TreasureHitCoroutine);
                }
            
                // Double, winnings, treasure and boss fish exit through the DoubleFish coroutine;
                // StartCoroutine needs an active object, so an inactive one just returns here.
                if (FishRules.IsDoubleFish(kind) || FishRules.IsWinningsFish(kind) || FishRules.IsTreasureFish(SubType) || FishRules.IsBossFish(kind))
                {
                    if( this.gameObject.activeInHierarchy )
                        StartCoroutine(DoubleFish(KillerSeat,StayTime,AdditionalStayTime,winType));

                    return;
                }

                // Dragon fish stop thrust, lose any extra stay time and clear isBurn, so ActDead
                // skips the burn turn and its delayed call runs at once.
                if (FishRules.IsDragonFish(kind))
                {
                    craft.SetAddForce(0);
                    SetForce(0f);
                    AdditionalStayTime = 0.0f;
                    isBurn = false;
                }
                else
                {
                    // Matryoshka fish hand their death to their own controller and never reach
                    // ActDead.
                    if (type == enumFishType.enumType_MatryoshkaFish)
                    {
                        m_MatryoshkaFishCtrl.PlayShelling();
                        return;
                    }

                    // Thrust stops only when a hit direction was recorded and physics is wanted,
                    // because ActDead then pushes the fish along that direction.
                    if (lastHitPostion != Vector3.zero && _isGetPhysics)
                    {
                        craft.SetAddForce(0);
                        SetForce(0f);
                    }
                }

                ActDead(KillerSeat, _isGetPhysics,AdditionalStayTime,winType);
            }
        }

        public void KillImmediately()//直接結束
        {
            End();
        }

        //射殺塔克
        public void KillKingTaco(int KillerSeat)
        {
            // Marks the fish dead and puts it in the Geting state with its kind's stay time;
            // unlike the other exits, nothing here shrinks the fish or calls End.
            isKilled = true;
            KillPlayerSeatID = KillerSeat;

            RemoveFrozenState();
            RemoveParalysisState();
            DeadAnimation();
            EnableCollider(false);

            if (TacoLockObj)
            {
                TacoLockObj.SetActive(false);
            }

            state = enumFishState.enumFishGeting;
            DieStayTime = FishKind[(int)kind].DieStayTime;

            iTick = 0;
            tick = 0;
            MotionState = 0;
        }
        //被2倍工魚·礦坑魚打死
        private IEnumerator DoubleFish(int KillerSeat, float StayTime = 0.0f, float AdditionalStayTime = 0.0f,int winType = 0)
        {
            // Coroutine exit that holds the caught fish on screen, then plays a leave animation,
            // shrinks and spins it and finally ends it.
            isKilled = true;
            KillPlayerSeatID = KillerSeat;
            state = enumFishState.enumFishGeting;

            RemoveFrozenState();
            RemoveParalysisState();
            // Steering is switched off so the fish stays put while it is shown as caught.
            m_SteerForOceanKing2D.isAction = false;
            
            DeadAnimation();
            EnableCollider(false);
            if (m_FishDialogue != null)
            {
                m_FishDialogue.Catch();
            }
            
            // winType 10007 raises the fish to the "Feature_top" sorting layer for the stay; the
            // layer is put back after the wait.
            if (winType == 10007)
            {
                m_SpriteLayerHandler.SetSpriteSortLayerName("Feature_top");
            }else{
                m_SpriteLayerHandler.SetSpriteSortLayerName("fish_killed");
            }
            
            iTick = 0;
            tick = 0;
            MotionState = 0;
            // Read before the wait; the kind's stay time later sets the length of the shrink and
            // spin.
            float _DieStay = FishKind[(int)kind].DieStayTime;
            // An explicit StayTime wins, else 6.9 seconds is used, then half a second more when
            // extra time is given; e.g. StayTime 0 and AdditionalStayTime 1.0 give 6.9 + 1.0 + 0.5
            // = 8.4 seconds.
            DieStayTime = StayTime != 0.0f ? StayTime + AdditionalStayTime : 6.9f + AdditionalStayTime;
            if (AdditionalStayTime > 0.0f)
            {
                DieStayTime += 0.5f;
            }
            yield return new WaitForSeconds(DieStayTime);
            if (winType == 10007)
            {
                m_SpriteLayerHandler.SetSpriteSortLayerName("fish_killed");
            }
            // Cake fish wait another _DieStay, fade and end without the shrink or spin.
            if (kind == enumFishKind.enumFishCakeFish)
            {
                yield return new WaitForSeconds( _DieStay );
                FadeOut();
                End();
                yield break;
            }
            // Jack-o'-lantern and Christmas fish freeze their animation; the listed holiday types
            // loop LEAVE; Easter fish pick their leave clip by extraType.
            if (type == enumFishType.enumType_JackOLantern
                 || type == enumFishType.enumType_ChristmasFish)
            {
                SetAnimationSpeed(0f);
            }
            else if (type == enumFishType.enumType_Fish2019
                || type == enumFishType.enumType_DragonBoat
                || type == enumFishType.enumType_VietnamGirl
                || type == enumFishType.enumType_CHTanabataFish
                || type == enumFishType.enumType_VampireDuke
                || type == enumFishType.enumType_ZombieFish    
                || type == enumFishType.enumType_Pixie)
            {
                SetAnimationState(EFishAnimaitonState.LEAVE, true);
            }
            else if (type == enumFishType.enumType_EasterFish)
            {
                if (extraType == 0)
                {
                    SetAnimationState(EFishAnimaitonState.CATCH1_LEAVE, true);
                }
                else
                {
                    SetAnimationState(EFishAnimaitonState.CATCH2_LEAVE, true);
                }
            }

            // End runs when the shrink to zero completes, so the object is removed only after the
            // shrink; the fade runs alongside.
            transform.DOScale(0.0f, _DieStay).SetEase(Ease.InQuart).OnComplete(End);
            FadeOut();

            // Random.Range(0, 100) returns 0 to 99, so values under 50 give an even chance of
            // spinning +500 or -500 degrees over _DieStay.
            float RotationAngle = UnityEngine.Random.Range(0, 100) < 50 ? 500.0f : -500.0f;
            transform.DORotate(new Vector3(0.0f, 0.0f, RotationAngle), _DieStay, RotateMode.LocalAxisAdd);
        }

        //讓塔克離開
        public void KingTacoLeave()
        {
            // Returns if the fish is already being caught or is leaving, so repeated calls don't
            // restart the exit.
            if (this.state == enumFishState.enumFishGeting ||
                m_IsKingTacoLeaving)
            {
                return;
            }
            m_IsKingTacoLeaving = true;
            tick = 0.0f;//解決忘記關框問題。
            // Immortal and without colliders, the leaving fish can no longer be hit or frozen.
            isImmortal = true;
            EnableCollider(false);
            RemoveFrozenState();
            RemoveParalysisState();


            if (TacoLockObj)
            {
                TacoLockObj.GetComponent<TacoLock>().SetAnimation("Taco_Lock_End", false);
            }
            SetAnimationState(EFishAnimaitonState.LEAVE, false);
        }

        public void KingTacoLeaveImmediately()
        {
            // Tells the fish system the fish is gone before ending it locally, unlike
            // KingTacoLeave, which only starts the leave animation.
            Global.Instance.GameClient().getFishSystem().FishOutRequest(sid);
            End();
        }

        public void FadeOut()//淡出·魚死掉時
        {
            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                // King Taco fish call FadeOut with 0 and true; every other fish uses the defaults.
                if (IsKingTaco())
                {
                    m_SpriteFlickers[i].FadeOut(0.0f ,true );
                }
                else
                {
                    m_SpriteFlickers[i].FadeOut();
                }
            }
        }

        public void Dispear()//馬上消失
        {
            for (int i = 0; i < m_Shadows.Length; i++)
            {
                // SpriteRenderer.color is a struct property, so the color is copied, its alpha set
                // to 0 and written back to hide each shadow at once.
                SpriteRenderer sprite = m_Shadows[i].GetComponent<SpriteRenderer>( );
                if( sprite != null )
                {
                    Color color = sprite.color;
                    color.a = 0.0f;
                    sprite.color = color;
                }
            }

            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                m_SpriteFlickers[i].Dispear();
            }
        }

        public void FadeIn()//淡入·魚進場
        {
            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                m_SpriteFlickers[i].FadeIn();
            }
        }

        public void FinishDoTween()
        {
            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                m_SpriteFlickers[i].DoTweenOnComplete();
            }
        }


        /// <summary>
        /// Only "CATCH" is handled; any other string does nothing.
        /// </summary>
        public void DoAnimateChange(string state, float t)//改下一個動畫(目前只有塔克在用，需再擴充用)
        {
            switch (state)
            {
                case "CATCH":
                    SetAnimationState(EFishAnimaitonState.CATCH, false);
                    SetAnimationSpeed(0.5f);
                    // After t seconds SWIM at normal speed comes back, but only if a path still
                    // drives the fish then; a fish moved to physics or killed meanwhile keeps its
                    // current animation.
                    DOVirtual.DelayedCall(t, () =>
                    {
                        if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
                        {
                            SetAnimationState(EFishAnimaitonState.SWIM, false);
                            SetAnimationSpeed(1f);
                        }
                    });
                    break;
            }
        }

        public void Transparent(bool isTrue)//半透明(出現消失)
        {
            // The bet check can override the caller: when the main player's bet is below min_bet,
            // the fish becomes transparent anyway, e.g. min_bet 100 with bet_value 50 forces
            // isTrue to true.
            if (GameClient.Instance != null
                && GameClient.Instance.getGameSystem().getMainPlayer() !=null)
            {
                if (min_bet > GameClient.Instance.getGameSystem().getMainPlayer().bet_value)
                {
			        isTrue = true;
			        // isOverMinBet is read by IsTargetable(); without a game client or main player
			        // it keeps its previous value.
			        isOverMinBet = false;
                }
                else
                {
                    isOverMinBet = true;
                }
            }
            
            // IsTargetable refuses every fish flagged here, so a transparent fish can't be locked
            // on.
            m_bIsTransparent = isTrue;
            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                // ZalneLin fish keep their flickers opaque and send the transparency to their own
                // controller instead.
                if (type == enumFishType.enumType_ZalnelinFish)
                {
                    m_SpriteFlickers[i].Transparent(false);
                }
                else
                {
                    m_SpriteFlickers[i].Transparent(isTrue);
                }
            }

            // TurkeyFeast fish also fade their multi-sprite flicker; ZalneLin fish keep it opaque
            // and pass the flag to their controller.
            if (type == enumFishType.enumType_TurkeyFeast)
            {
                m_MultiSpriteFlicker.Transparent(isTrue);
            }else if(type == enumFishType.enumType_ZalnelinFish){
                m_MultiSpriteFlicker.Transparent(false);
                m_ZalneLinFishCtrl.Transparent(isTrue);
            }
        }

        /// <summary>
        /// Setter for the knock-back tween in ActDead; it writes the tweened scene position back
        /// into craft as craft coordinates.
        /// </summary>
        private void speedPos(Vector3 x)
        {
            craft.vPosition = unity2Cocos(x);
        }

        private void ActDead(int _KillPlayerSeatID,bool _isGetPhysics = true,float AdditionalStayTime = 0.0f,int winType = 0)
        {

            // Same death setup as DoubleFish, but timing and the final End come from a delayed
            // call instead of a coroutine.
            isKilled = true;
            KillPlayerSeatID = _KillPlayerSeatID;
            RemoveFrozenState();
            RemoveParalysisState();
            DeadAnimation();
            EnableCollider(false);
            
            // winType 10007 raises the fish to "Feature_top"; only the default branch of the
            // delayed call below puts it back.
            if (winType == 10007)
            {
                m_SpriteLayerHandler.SetSpriteSortLayerName("Feature_top");
            }else{
                m_SpriteLayerHandler.SetSpriteSortLayerName("fish_killed");
            }

            // A burned fish stops steering and snaps to face 270 or -270 degrees; seats above 1
            // use -1, e.g. seat 2 gives -270, and the zero duration makes the turn immediate.
            if (isBurn)
            {
                m_SteerForOceanKing2D.isAction = false;
                int dir = (GameClient.Instance.getGameSystem().getMainPlayerSeat() > 1) ? -1 : 1;
                transform.DORotate(new Vector3(0.0f, 0.0f, dir * 270), 0f, RotateMode.Fast);
            }

            if(type == enumFishType.enumType_ZalnelinFish)
            {
                // The main camera is looked up once and cached.
                if (m_MainCamera == null)
                {
                    m_MainCamera = UnityEngine.Camera.main;
                }

                // Shakes the camera for 0.4 seconds by up to 15 units on x and y, and resets its x
                // and y when done.
                m_MainCamera.DOShakePosition(0.4f, new Vector3(15f, 15f, 0f), 10, 90, false)
                    .SetEase(Ease.OutExpo)
                    .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
            }

            if (_isGetPhysics)
            {
                GetedPhysics(KillPlayerSeatID);
            }
            float _DieStay = FishKind[(int)kind].DieStayTime;
            // DieStayTime adds the extra stay to the kind's time, e.g. 0.5 + 1.2 = 1.7 seconds.
            DieStayTime = AdditionalStayTime + _DieStay;
            // The exit waits for the extra stay time. Each branch below must end the fish itself,
            // except ZalneLin fish, whose branch does nothing.
            DOVirtual.DelayedCall(AdditionalStayTime, () =>
            {
                // Shake fish freeze their animation and shake their first child for _DieStay,
                // ending when the shake completes; this needs at least one child.
                if (FishRules.IsNeedShakeFish(kind))
                {
                    SetAnimationSpeed(0f);
                    Vector3 shake = new Vector3(0f, 20f, 0f);
                    int randomness = 50;
                    transform.GetChild(0).DOShakePosition(_DieStay, shake, randomness, 30f, false, false).OnComplete(End);
                }
                else if (type == enumFishType.enumType_FireStorm)
                {
                    End();
                }
                else if (type == enumFishType.enumType_ZalnelinFish)
                {
                }
                else if (type == enumFishType.enumType_GoldenToad)
                {
                    // Golden toads wait another _DieStay and end with no shrink.
                    DOVirtual.DelayedCall(_DieStay, End);
                }
                else
                {
                    // The craft's orientation is synced with the earlier 270-degree turn before
                    // steering resumes, so the restart doesn't snap the fish back.
                    if (isBurn)
                    {
                        isBurn = false;
                        craft.fOrientation = -transform.eulerAngles.z;
                        m_SteerForOceanKing2D.isAction = true;
                    }
                    
                    if (winType == 10007)
                    {
                        m_SpriteLayerHandler.SetSpriteSortLayerName("fish_killed");
                    }
                    // Default exit: shrink to zero over _DieStay and end on completion.
                    transform.DOScale(0.0f, _DieStay).SetEase(Ease.InQuart).OnComplete(End);
                    if (lastHitPostion != Vector3.zero && _isGetPhysics)
                    {
                        if (FishRules.IsNotRepulseFish(kind) == false)
                        {
                            // Large fish, fWidth 350 or more, are pushed 200 units, others 150;
                            // the direction is the normalized hit direction, so a hit from (1,0,0)
                            // on a 400-wide fish moves it 200 units along x.
                            int dis = FishKind[(int)kind].fWidth >= 350.0f ? 200 : 150;
                            // The tween reads and writes the craft position through the converters
                            // rather than the transform, moving the fish over 0.5 seconds before
                            // it fades.
                            DOTween.To(() => {
                                    return cocos2Unity(craft.vPosition);
                                },(x) => {
                                    speedPos(x);
                                },
                                cocos2Unity(craft.vPosition) + (lastHitPostion * dis),
                                0.5f).SetEase(Ease.OutQuart).OnComplete(FadeOut);
                        }
                    }
                }

                // With no hit direction there is no knock-back tween to call FadeOut, so the fade
                // starts here for every branch above.
                if (lastHitPostion == Vector3.zero)
                {
                    FadeOut();
                }
            });
        }

        /// <summary>
        /// Golden toads play CATCH once; every other type loops its catch clip at speed 1.
        /// </summary>
        private void DeadAnimation()//死亡動畫，於ActDead,DoubleFish傳呼
        {
            if (type == enumFishType.enumType_Fish2019)
            {
                SetAnimationState(EFishAnimaitonState.LEAVE, 1f, true);
            }
            else if (type == enumFishType.enumType_EasterFish)
            {
                if (extraType == 0)
                {
                    SetAnimationState(EFishAnimaitonState.CATCH1, 1f, true);
                }
                else
                {
                    SetAnimationState(EFishAnimaitonState.CATCH2, 1f, true);
                }
            }
            else if(type == enumFishType.enumType_GoldenToad)
            {
                SetAnimationState(EFishAnimaitonState.CATCH, 1f, false);
            }
            else
            {
                SetAnimationState(EFishAnimaitonState.CATCH, 1f, true);

            }
        }

        private void DeadVoice()
        {
            // The fish type's name is the key for its death sound.
            JallaNia.AudioManager.Instance.PlayDeadVoice(type.ToString(), 1);
        }

        private void CHTanabataDeadVoice()
        {
            if (JallaNia.AudioManager.Instance != null)
            {
                JallaNia.AudioManager.Instance.PlayOneShot("C&W_Cry", 1);
                JallaNia.AudioManager.Instance.PlayOneShot("C&W_Shatter", 1);
                JallaNia.AudioManager.Instance.PlayOneShot("C&W_violin", 1);
                JallaNia.AudioManager.Instance.PlayOneShot("C&W_Scream", 1);
            }
        }

        /// <summary>
        /// Unlike the three-argument overload, this one leaves the playback speed as it is.
        /// </summary>
        public void SetAnimationState(EFishAnimaitonState State, bool isLoop)
        {
            if (m_AnimatorHandler == null)
            {
                return;
            }

            m_AnimatorHandler.SetState(State, isLoop);
        }

        public void SetAnimationState(EFishAnimaitonState State, float Speed, bool isloop)
        {
            if (m_AnimatorHandler != null)
            {
                m_AnimatorHandler.SetState(State, isloop);
                m_AnimatorHandler.SetSpeed(Speed);
            }
        }

        public void SetAnimationSpeed(float Speed)
        {
            if (m_AnimatorHandler != null)
            {
                m_AnimatorHandler.SetSpeed( Speed );
            }
        }
        /// <summary>
        /// Stores a unit direction, or zero for none; Kill and ActDead treat zero as no direction
        /// and skip the knock-back.
        /// </summary>
        public void HitPostion(Vector3 pos)
        {
            lastHitPostion = pos;
            if (pos != Vector3.zero)
            {
                lastHitPostion.Normalize();
            }
        }
        public void Hit(int _iSeatID)
        {
            // Hit effects are shown only for the main player's own shots.
            if (GameClient.Instance.getGameSystem().getMainPlayerSeat() != _iSeatID)
            {
                return;
            }

            // The treasure hit animation starts only when none is running, so rapid hits don't
            // stack coroutines.
            if (FishRules.IsTreasureFish(SubType) )
            {
                if( m_TreasureHitCoroutine == null )
                {
                        m_TreasureHitCoroutine = StartCoroutine( TreasureHitCoro() );
                }
            }
            
            for (int i = 0; i < m_SpriteFlickers.Length; ++i)
            {
                // Every sprite flashes red four times at 0.12-second steps.
                m_SpriteFlickers[i].FlickColor(Color.red, 0.12f, 4);
            }

            if (type == enumFishType.enumType_FlashShark)
            {
                m_skillFlashRange.SendFishes( );
            }
            else if( type == enumFishType.enumType_TurkeyFeast || type==enumFishType.enumType_ZalnelinFish)
            {
                m_MultiSpriteFlicker.FlickColor(Color.red, 0.12f, 4);
            }
            if(m_FishDialogue != null)
            {
                m_FishDialogue.Hit();
            }
        }

        /// <summary>
        /// Plays TREASURE_HIT, then returns to SWIM after 0.16 seconds for cake fish or 1 second
        /// otherwise, and clears the handle so the next hit can start it again.
        /// </summary>
        private IEnumerator TreasureHitCoro()
        {
            SetAnimationState(EFishAnimaitonState.TREASURE_HIT, 1.0f, true);
            //做表 SubType 增加 0.16 的秒數。
            if (kind == enumFishKind.enumFishCakeFish) 
            {
                yield return new WaitForSeconds(0.16f);
            }else{
                yield return new WaitForSeconds(1.0f); //回歸 1 秒不變
            }
            SetAnimationState(EFishAnimaitonState.SWIM, 1.0f, true);
            m_TreasureHitCoroutine = null;
        }

        public void EnableCollider(bool bEnable) //2 3 for high LOD
        {
            // GetComponentsInChildren without the include-inactive flag skips colliders on
            // inactive children.
            Collider2D[] collider = GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < collider.Length; ++i)
            {
                collider[i].enabled = bEnable;
            }
        }

        public void EnableShadow(bool bEnable) //1 2 3 for high LOD
        {
            for (int i = 0; i < m_Shadows.Length; ++i)
            {
                m_Shadows[i].gameObject.SetActive(bEnable);
            }
        }

        public void EnableAttachment(bool bEnable)//高LOD
        {
            if (m_Attachment != null)
            {
                m_Attachment.SetActive(bEnable);
            }
        }

        /// <summary>
        /// With bEableAll every effect takes the flag; otherwise only the one at index does, and an
        /// index out of range changes nothing.
        /// </summary>
        public void EnableEffect(int index, bool bEable, bool bEableAll = false)//2 3 for LOD
        {
            if (m_Effects != null)//lod 2
            {
                for (int i = 0; i < m_Effects.Length; ++i)
                {
                    if( bEableAll )
                        m_Effects[i].SetActive( bEable );
                    else if (index == i)
                        m_Effects[i].SetActive(bEable);
                }
            }
        }

        private bool IsLargeOdds(enumFishKind Kind)
        {
            // Seven kinds count as large odds; any other kind returns false.
            switch (Kind)
            {
                case enumFishKind.enumGiantNemo:
                case enumFishKind.enumGiantButterfly:
                case enumFishKind.enumGiantPufferFish:
                case enumFishKind.enumFishShark:
                case enumFishKind.enumFishKillerWhale:
                case enumFishKind.enumFishHumpbackWhale:
                case enumFishKind.enumFishDragon:
                    return true;
            }

            return false;
        }

        private bool IsWinningsFish()
        {
            return FishRules.IsWinningsFish(kind);
        }

        private bool IsOceanKing()
        {
            return FishRules.IsOceanKing(kind);
        }

        //凍結鎖定
        public void SetFrozenState( float Time = 5.0f )
        {
            // Immortal fish ignore freezing; otherwise a path is stopped, the fish paused and the
            // mask handler given the duration.
            if( isImmortal )
            {
                return;
            }
            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
            {
                m_SteerForOceanKing2D.Path.isMove = false;
            }

            this.isPause = true;

            m_MaskStatusHandler.AddFrozen(Time);
        }

        public void SetParalysisState(float Time = 5.0f)
        {
            if (isImmortal)
            {
                return;
            }

            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
            {
                m_SteerForOceanKing2D.Path.isMove = false;
            }

            this.isPause = true;

            m_MaskStatusHandler.AddParalysis(Time);
        }

        public void SetNewFrozenState(float Time = 5.0f)
        {
            // Unlike SetFrozenState, this skips the immortal check and leaves a running path
            // moving.
            this.isPause = true;

            m_MaskStatusHandler.AddNewFrozen(Time);
        }

        public void CreateBurnEffect()
        {
            // Looks up the flickers now instead of using the cached array, and flashes each one
            // orange twice over 1.9 seconds.
            SpriteFlicker[] sprites = this.gameObject.GetComponentsInChildren<SpriteFlicker>();
            for( int i=0; i< sprites.Length; ++i )
            {
                sprites[i].FlickColor(new Color(1.0f, 0.7058824f, 0.0f),1.9f,2, true);   
            }
            // ActDead reads isBurn to decide on the death turn and the later steering restart.
            isBurn = true;
        }

        public void RemoveFrozenState()
        {
            // The death routes call this and RemoveParalysisState together; each restarts a path
            // and clears isPause.
            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
            {
                m_SteerForOceanKing2D.Path.isMove = true;
            }

            this.isPause = false;

            m_MaskStatusHandler.RemoveFrozen();
        }

        public void RemoveParalysisState()
        {
            if (m_enumFishUpdateType == enumFishUpdateType.enumPathUpdate)
            {
                m_SteerForOceanKing2D.Path.isMove = true;
            }

            this.isPause = false;

            m_MaskStatusHandler.RemoveParalysis();
        }

        public void OnSpitFireEnd( )
        {
            SetAnimationState(EFishAnimaitonState.SWIM, 1.0f, true);
            IsSpitFireEnd = true;
        }

        public void OnCowerEnd()
        {
            // The server is told the fish is out only if it is still moving; it is ended locally
            // in every case.
            if (state == enumFishState.enumFishMoving )
            {
                FishSystem clientFish = (FishSystem)(Global.Instance.GameClient( ).getSystem("fish"));
                clientFish.FishOutRequest(sid);
            }

            End( );
        }

        public void OnMoveForward(float Foward )
        {
            if (this.type == enumFishType.enumType_DragonTurtle)
            {
                // The forward value is truncated to an int, e.g. 1.7 becomes 1.
                this.m_dragonTurtleWalkState = (int)Foward;
            }
        }

        public int GetRenderPiority()
        {
            return FishType[(int)type].priority;
        }

        public int GetBaseSortingOrder()
        {
            // Without a layer handler the base order comes from the type's render priority through
            // SpriteLayerHandler.GetSpaceBase.
            if( m_SpriteLayerHandler != null )
                return m_SpriteLayerHandler.GetBaseSortingOrder( );
            else 
                return SpriteLayerHandler.GetSpaceBase(GetRenderPiority());
        }

        public static Vector3 unity2Cocos(Vector3 unityPos)
        {
            // Rotates the scene position into craft axes, then shifts x and y by half the ocean
            // width and height; z is copied from the input.
            Vector3 pos = Unity2CocosQuaternion * unityPos ;
            pos = new Vector3(pos.x + OceanKingGameData.conOceanWidth / 2.0f, pos.y + OceanKingGameData.conOceanHeight / 2.0f, unityPos.z);
            return pos;
        }

        public static Vector3 cocos2Unity(Vector3 cocos2Pos)
        {
            // Rotates back to scene axes, subtracts half the ocean width from x and adds half the
            // height to y; z is copied from the input.
            Vector3 pos = Cocos2UnityQuaternion * cocos2Pos;
            pos = new Vector3(pos.x - OceanKingGameData.conOceanWidth / 2.0f, pos.y + OceanKingGameData.conOceanHeight / 2.0f, cocos2Pos.z);
            return pos;
        }

        public bool IsTargetable()
        {
            // Requires all of: attackable, a lockable collider, a main-player bet at or above
            // min_bet as last set by Transparent, and not transparent.
            if (IsAttackable() == false)
            {
                return false;
            }

            if (GetLockableCollider() == null)
            {
                return false;
            }

            if (!isOverMinBet)
            {
                return false;
            }

            if (m_bIsTransparent)
            {
                return false;
            }

            return true;
        }

        public bool IsTargetable(int SeatID)
        {
            if (IsAttackable() == false)
            {
                return false;
            }
            if (GetLockableCollider() == null)
            {
                return false;
            }
            // Seat -1 skips the per-seat bet check; any other seat must pass CheckIsMinBet.
            if (SeatID != -1 && !CheckIsMinBet(SeatID))
            {
                return false;
            }

            if (m_bIsTransparent)
            {
                return false;
            }

            return true;
        }

        public bool IsAttackable()
        {
            // Dead, immortal, or locked, geting, catched, catching or spawning fish can't be
            // attacked.
            if (isKilled)
            {
                return false;
            }
            if (state == enumFishState.enumFishLocked)
            {
                return false;
            }
            if (state == enumFishState.enumFishGeting)
            {
                return false;
            }

            if (this.state == enumFishState.enumFishCatched)
            {
                return false;
            }

            if (this.state == enumFishState.enumFishCatching)
            {
                return false;
            }

            if (this.state == enumFishState.enumFishSpawn)
            {
                return false;
            }


            if(isImmortal)
            {
                return false;
            }

            return true;
        }

        public bool IsVisible()
        {
            if (this.m_SpriteLayerHandler != null)
            {
                return this.m_SpriteLayerHandler.IsVisible();
            }

            // A fish without a layer handler counts as not visible.
            return false;
        }

        public bool IsCombineFish()
        {
            switch (type)
            {
                case enumFishType.enumType_Combine01:
                case enumFishType.enumType_Combine02:
                case enumFishType.enumType_Combine03:
                case enumFishType.enumType_Combine04:
                case enumFishType.enumType_Combine05:
                case enumFishType.enumType_Combine06:
                case enumFishType.enumType_Combine07:
                case enumFishType.enumType_Combine08:
                case enumFishType.enumType_Combine09:
                case enumFishType.enumType_Combine10:
                    return true;

            }
            return false;
        }

        public bool IsKingTaco()
        {
            switch (type)
            {
                case enumFishType.enumType_KingTaco_01:
                case enumFishType.enumType_KingTaco_02:
                case enumFishType.enumType_KingTaco_03:
                case enumFishType.enumType_KingTaco_04:
                case enumFishType.enumType_KingTaco_05:
                case enumFishType.enumType_KingTaco_06:
                case enumFishType.enumType_KingTaco:
                    return true;
            }
            return false;
        }

        public void SummonIn(float ScaleStart, float Duration , int BackSwim = 5)
        {
            // The fish is immortal and still while it grows from ScaleStart to full size, e.g. 0.2
            // to 1.0 over Duration seconds; on completion it becomes mortal again, gets
            // BackSwimCount and swims at its type's speed force.
            isImmortal = true;
            SetForce( 0.0f );
            transform.localScale = new Vector3(ScaleStart, ScaleStart, 1f);
            transform.DOScale(1.0f, Duration).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                isImmortal = false;
                BackSwimCount = BackSwim; //應策劃要求，在進場 3 秒後不進行撞牆回歸檢查
                SetForce(FishType[(int)type].fSpeedForce);
            });
        }

        public void ScaleIn(float Start , float Duration , int BackSwim = 5)
        {
            // Dragon turtles skip the scale-in and immortality; for others BackSwimCount is set
            // right away, not when the scale finishes.
            if (type !=  enumFishType.enumType_DragonTurtle) //目前只有這個龍龜需要特別處理不要馬上檢查撞牆回歸，其他先維持。如果後面有魚也需要這邊開關可以幫他加上。
            {
                isImmortal = true;
                transform.localScale = new Vector3(Start,Start,1f);
                transform.DOScale(1.0f , Duration).SetEase(Ease.OutQuad).OnComplete(() => 
                { 
                    isImmortal = false;
                } );
                BackSwimCount = BackSwim;//應策劃要求，在進場 3 秒後不進行撞牆回歸檢查
            }
            // Runs for every type, turtles included, stepping the craft's body rotation once with
            // a fixed small step.
            craft.UpdateBodyEuler(0.01600000075995922);//解決 牌魚進場後會惰性位移的問題
        }

        public void AddMoveBehavior(PathScript.LineData lineData, float startTime)
        {
            // Any previous behavior is dropped and replaced; MoveDone is the completion callback
            // passed in.
            if (m_behavior != null) m_behavior = null;
            m_behavior = new FishMoveBehavior(this, lineData, startTime, MoveDone);
        }

        public void SetPosition(Vector3 v3Pos, Vector3 v3Next)
        {
            if (transform == null)
            {
                Debug.Log("[Error] m_transform == null.", Debug.PrintLevel.all);
                return;
            }
            float _x = v3Next.x - v3Pos.x;
            float _y = v3Next.y - v3Pos.y;
            // The angle comes from the step toward the next point, e.g. from (0,0) to (1,0)
            // Atan2(0,-1) is 180 and rotate is 90, and to (0,1) it is 90 and rotate is 180.
            float rotate = 270.0f - Mathf.Atan2(_y, -_x) * Mathf.Rad2Deg;
            transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotate);
            transform.localPosition = v3Pos;
        }

        public void SetKingSpiderCrabStatus(int _status)
        {
            // Status 0 sets triple speed with MotionState 3, status 1 sets 0.8 times speed with
            // MotionState 4, e.g. 30 or 8 for a speed force of 10; only ThrustForce changes, not
            // craft.
            if (_status == 0) //履行
            {
                ThrustForce = FishType[(int)type].fSpeedForce * 3.0f;
                MotionState = 3;
                // Animation speed is reset to 1 only when the crab isn't in its special leave.
                if (!isSpecialLeave)
                {
                    SetAnimationSpeed(1);
                }
            }
            else if (_status == 1) //挖地
            {
                ThrustForce = FishType[(int)type].fSpeedForce * 0.8f;
                MotionState = 4;
                if (!isSpecialLeave)
                {
                    SetAnimationSpeed(1);
                }
            }
            else if (_status == -1)//死亡
            { 
                // Status -1 zeroes the force; any other value leaves everything as it was.
                ThrustForce = 0f;
            }
        }
    }
}
