/*
 * Runs one frame of a fish's behaviour: vProcess(ti) advances the fish's timers and clears its
 * lateral force. It then branches first on the life state (moving, getting, locked, catched,
 * catching) and then on the fish type and its MotionState sub-state. Each branch adjusts thrust
 * through SetForce, the lateral force craft.Fa, position, animation, colliders, sorting layers or
 * sounds. It finishes with craft.UpdateBodyEuler(ti). The timers tick, TickUint, iTick and
 * lifeTick and the per-type MotionState persist between calls, so each frame continues where the
 * last one stopped. Any branch that returns early skips the final UpdateBodyEuler for that frame.
 */
using System;

using UnityEngine;
using ValriZo;
using UnityEngine.UI;

using DG.Tweening;
using FishCore;
using JallaNia;


namespace UnitySteer2D.Behaviors
{
    using AudioManager = JallaNia.AudioManager; // the fish sounds are JallaNia's, not the global slot AudioManager
    using FishRbDll_Wrapper = global::FishRbDLL; // managed stand-in for the native library (stubs/FishRbDll)
    public partial class Fish2D : MonoBehaviour
    {

        //状态机
        public void vProcess(float ti)
        {
            // A dead fish is frozen. No timer advances and no motion or body update runs, because
            // the method exits before any of it.
            if (state == enumFishState.enumFishDie)
                return;


            // tick is the phase timer. Most branches set it to 0 when they change MotionState, so
            // each threshold below counts seconds since the current phase began.
            tick += ti;
            // TickUint is a separate accumulator for periodic pulses. Branches subtract the period
            // instead of zeroing it, so the overshoot carries into the next period. For example,
            // 0.52 with a 0.5 period leaves 0.02.
            TickUint += ti;
            // iTick counts calls rather than seconds. The JellyFish and InkFish branches gate on
            // it with 180, which is a frame count and not a duration.
            ++iTick;
            // lifeTick is total time alive. In this method only the KingSpiderCrab branch reads
            // and resets it.
            lifeTick += ti;
            // The lateral steering force is cleared every frame. A branch that wants to weave or
            // turn must write craft.Fa again each frame, and frames where a branch does not write
            // it leave no lateral force.
            craft.Fa = Vector3.zero;
            // The fish system is fetched on every call. Within this method it is only used by the
            // CHTanabataFish and FireDragon branches to request removal by sid once their show
            // time ends.
            FishSystem fishSys = (FishSystem)Global.Instance.GameClient().getSystem("fish");
           
            switch (state)
            {
                case enumFishState.enumFishMoving:
                    // When BackSwinCheck reports true, all type-specific logic is skipped for this
                    // frame. The break still falls through to UpdateBodyEuler.
                    if( BackSwinCheck()) break;
                    if (m_Thunder2BonusChoose != null)
                    {
                        // This runs before the per-type motion, for any moving fish that holds a
                        // bonus chooser.
                        m_Thunder2BonusChoose.CheckInCenter();
                    }
                    switch (type)
                    {
                        case enumFishType.enumType_Nemo:
                        case enumFishType.enumType_SingleNemo:
                            // Flocking starts only once tick reaches one second. Nothing in this
                            // branch resets tick, so after that the flock AI and edge check run on
                            // every frame.
                            if (tick >= 1.0f)
                            {
                                m_SteerForOceanKing2D.FishDoFlockAI(this);
                                // A true EdgeCheck returns at once and skips UpdateBodyEuler. The
                                // same pattern repeats in most branches below.
                                if (this.EdgeCheck(1.0f))
                                    return;
                            }
                            break;
                        case enumFishType.enumType_TurkeyFeast:
                        case enumFishType.enumType_EasterFish:
                            switch (MotionState)
                            {
                                // Entry phase with no thrust. The fish moves by vMove per call,
                                // which scales with frame count rather than ti. It switches to the
                                // bounce phase only once it is strictly inside the field shrunk by
                                // half its length on x and half its width on y. For example, with
                                // fLength 100, x must lie between 50 and conOceanWidth - 51.
                                case 0:
                                    SetForce(0.0f);
                                    craft.vPosition += vMove;
                                    if (craft.vPosition.x > craft.fLength / 2.0f &&
                                        craft.vPosition.x < OceanKingGameData.conOceanWidth - 1 - (craft.fLength / 2.0f))
                                        if (craft.vPosition.y > craft.fWidth / 2.0f &&
                                            craft.vPosition.y < OceanKingGameData.conOceanHeight - 1 - (craft.fWidth / 2.0f))
                                            MotionState = 1;
                                    break;
                                case 1:
                                    // Bounce phase. While BackSwimCount is positive, the fish
                                    // reflects off the inset edges instead of leaving.
                                    if (BackSwimCount > 0)
                                    {

                                        craft.vPosition += vMove;
                                        bOtherWhale = false;
                                        if ((craft.vPosition.x < craft.fLength / 2.0f) ||
                                            (craft.vPosition.x > OceanKingGameData.conOceanWidth - 1 - (craft.fLength / 2.0f)))
                                        {
                                            // The x velocity is mirrored and one more step is
                                            // applied along the new direction, pulling the fish
                                            // back inside in the same frame. For example, vMove.x
                                            // 4 past the right edge becomes -4, and x drops by 4.
                                            vMove = new Vector3(-vMove.x, vMove.y, vMove.z);
                                            bOtherWhale = true;
                                            craft.vPosition += new Vector3(vMove.x, 0, 0);
                                        }

                                        // The y check uses the updated position, so a corner hit
                                        // can mirror both axes in one frame.
                                        if ((craft.vPosition.y < craft.fWidth / 2.0f) ||
                                            (craft.vPosition.y > OceanKingGameData.conOceanHeight - 1 - (craft.fWidth / 2.0f)))
                                        {
                                            vMove = new Vector3(vMove.x, -vMove.y, vMove.z);
                                            bOtherWhale = true;
                                            craft.vPosition += new Vector3(0, vMove.y, 0);
                                        }

                                        // Only one bounce is used per frame, even when both axes
                                        // were mirrored in that frame.
                                        if (bOtherWhale)
                                            BackSwimCount--;
                                    }
                                    else
                                    {
                                        // Once the bounces are used up, the fish drifts straight
                                        // on, and FifaFishEdgeCheck decides when it is gone.
                                        craft.vPosition += vMove;
                                        FifaFishEdgeCheck(0.5f);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;

                        // The FifaFish entry and bounce phases match the TurkeyFeast/EasterFish
                        // branch above. The difference is that each bounce also slows vMove.
                        case enumFishType.enumType_FifaFish:
                            switch (MotionState)
                            {
                                case 0:
                                    SetForce(0.0f);
                                    craft.vPosition += vMove;
                                    if (craft.vPosition.x > craft.fLength / 2.0f &&
                                        craft.vPosition.x < OceanKingGameData.conOceanWidth - 1 - (craft.fLength / 2.0f))
                                        if (craft.vPosition.y > craft.fWidth / 2.0f &&
                                            craft.vPosition.y < OceanKingGameData.conOceanHeight - 1 - (craft.fWidth / 2.0f))
                                            MotionState = 1;
                                    break;
                                case 1:
                                    if (BackSwimCount > 0)
                                    {

                                        craft.vPosition += vMove;
                                        bOtherWhale = false;
                                        if ((craft.vPosition.x < craft.fLength / 2.0f) ||
                                            (craft.vPosition.x > OceanKingGameData.conOceanWidth - 1 - (craft.fLength / 2.0f)))
                                        {
                                            vMove = new Vector3(-vMove.x, vMove.y, vMove.z);
                                            bOtherWhale = true;
                                            craft.vPosition += new Vector3(vMove.x, 0, 0);
                                        }

                                        if ((craft.vPosition.y < craft.fWidth / 2.0f) ||
                                            (craft.vPosition.y > OceanKingGameData.conOceanHeight - 1 - (craft.fWidth / 2.0f)))
                                        {
                                            vMove = new Vector3(vMove.x, -vMove.y, vMove.z);
                                            bOtherWhale = true;
                                            craft.vPosition += new Vector3(0, vMove.y, 0);
                                        }

                                        if (bOtherWhale)
                                        {
                                            float sw;
                                            // The slow-down factor depends on how many bounces
                                            // remain before this one is used. Starting from 7, the
                                            // factors are 0.9, 0.75, 0.70, 0.70, 0.65, 0.65 and
                                            // 1.0. Their product is about 0.14, so after seven
                                            // bounces the fish moves at roughly 14% of its entry
                                            // speed. Counts above 7 use 0.65.
                                            switch (BackSwimCount)
                                            {
                                                case 7:
                                                    sw = 0.9f;
                                                    break;
                                                case 6:
                                                    sw = 0.75f;
                                                    break;
                                                case 5:
                                                    sw = 0.70f;
                                                    break;
                                                case 4:
                                                    sw = 0.70f;
                                                    break;
                                                case 3:
                                                    sw = 0.65f;
                                                    break;
                                                case 2:
                                                    sw = 0.65f;
                                                    break;
                                                case 1:
                                                    sw = 1.0f;
                                                    break;
                                                default:
                                                    sw = 0.65f;
                                                    break;
                                            }
                                            vMove = vMove * sw;
                                            BackSwimCount--;
                                        }
                                    }
                                    else
                                    {
                                        craft.vPosition += vMove;
                                        FifaFishEdgeCheck(0.5f);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;

                        case enumFishType.enumType_LuckyCat:
                            // vOld is declared inside this call, so it is 0.0 whenever the bell
                            // comparison below runs. The bell sound therefore plays whenever the
                            // drawn multiplier exceeds 20.
                            float vOld = 0.0f;
                            switch (MotionState)
                            {
                                // Entry waits, without setting any force, until the fish is inside
                                // the inset field. It then jumps straight to phase 3 (cat
                                // swimming), not to 1. The later cycle is 3 (5 s) then 4 (0.6 s)
                                // then 1 (up to 7 s) then 2 (0.8 s) then back to 3.
                                case 0:
                                    if (craft.vPosition.x > craft.fLength / 2.0f &&
                                        craft.vPosition.x < OceanKingGameData.conOceanWidth - 1 - (craft.fLength / 2.0f))
                                        if (craft.vPosition.y > craft.fWidth / 2.0f &&
                                            craft.vPosition.y < OceanKingGameData.conOceanHeight - 1 - (craft.fWidth / 2.0f))
                                        {
                                            MotionState = 3;
                                            tick = 0.0f;
                                            m_LuckyCatCtrl.SetParticleActive(false);
                                            // Collider 0 gets a radius of 70 and is opened, so the
                                            // cat form can be hit from the moment it enters. The
                                            // looping move sound starts at the same time.
                                            ColliderHandler.SetCollierRadius(0, 70.0f);
                                            ColliderHandler.OpenCollider(0);
                                            AudioManager.Instance.PlaySound("01_FortuneCat_Move", true, 1.0f);
                                        }
                                    break;
                                case 1:
                                    // Bell phase end: after 7 s the bell stops, plays the
                                    // change-to-cat animation and the shrink sound, and moves to
                                    // phase 2. Collider 1 is opened here.
                                    if (tick > 7.0f)
                                    {
                                        SetForce(0.0f);
                                        this.SetAnimationState(EFishAnimaitonState.CHANGE_Cat, false);
                                        AudioManager.Instance.PlayOneShot("02_FortuneCat_Shrink", 1.0f);
                                        tick = 0.0f;
                                        MotionState = 2;
                                        ColliderHandler.SetCollierRadius(0, 70.0f);
                                        ColliderHandler.OpenCollider(1);
                                        m_LuckyCatCtrl.SetParticleActive(false);
                                    }
                                    else if (TickUint >= 0.5f)
                                    {
                                        // Every 0.5 s of TickUint, the thrust is set to a random 0
                                        // to 50 times the base speed force. This gives the bell
                                        // irregular bursts. TickUint is zeroed on entry to this
                                        // phase, so the first burst comes 0.5 s after the phase
                                        // begins.
                                        TickUint -= 0.5f;
                                        float tt = UnityEngine.Random.Range(0.0f, 50.0f);
                                        SetForce(FishType[(int)type].fSpeedForce * tt);
                                        if (tt - vOld > 20.0f)
                                        {

                                            AudioManager.Instance.PlayOneShot("03_Bell_Move", 1.0f);

                                        }
                                        vOld = tt;
                                    }
                                    break;
                                case 2:
                                    // After 0.8 s in the cat form, base thrust and the swim
                                    // animation resume. The bell enlarge sound stops and the
                                    // looping cat move sound restarts before the cat phase 3.
                                    if (tick > 0.8f)
                                    {
                                        SetForce(FishType[(int)type].fSpeedForce);
                                        this.SetAnimationState(EFishAnimaitonState.SWIM, true);
                                        AudioManager.Instance.StopSound("04_Bell_Enlarge");
                                        AudioManager.Instance.PlaySound("01_FortuneCat_Move", true, 1.0f);
                                        tick = 0.0f;
                                        MotionState = 3;
                                    }
                                    break;
                                case 3:
                                    // After 5 s as a cat, the fish stops and shrinks to the bell.
                                    // The move loop stops, collider 1 is set to radius 0 and
                                    // closed, and the particle effect turns on.
                                    if (tick > 5.0f)
                                    {
                                        SetForce(0.0f);
                                        this.SetAnimationState(EFishAnimaitonState.CHANGE_Bell, false);
                                        AudioManager.Instance.StopSound("01_FortuneCat_Move");
                                        AudioManager.Instance.PlayOneShot("02_FortuneCat_Shrink", 1.0f);
                                        tick = 0.0f;
                                        MotionState = 4;
                                        ColliderHandler.SetCollierRadius(1, 0.0f);
                                        ColliderHandler.CloseCollider(1);
                                        m_LuckyCatCtrl.SetParticleActive(true);
                                    }
                                    break;
                                case 4:
                                    // After the 0.6 s shrink, the bell starts with a random 0.5 to
                                    // 3 times base thrust. TickUint is zeroed so the 0.5 s bursts
                                    // in phase 1 start from a clean count.
                                    if (tick > 0.6f)
                                    {
                                        float tt = UnityEngine.Random.Range(0.5f, 3.0f);
                                        SetForce(FishType[(int)type].fSpeedForce * tt);
                                        this.SetAnimationState(EFishAnimaitonState.SWIM_Bell, true);
                                        AudioManager.Instance.StopSound("02_FortuneCat_Shrink");
                                        tick = 0.0f;
                                        TickUint = 0.0f;
                                        MotionState = 1;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            // The edge check runs in every LuckyCat phase, including entry.
                            // Leaving the field ends processing for the frame, whatever the phase.
                            if (EdgeCheck(0.5f))
                                return;
                            break;

                        case enumFishType.enumType_GoldenToad:
                            switch (MotionState)
                            {
                                // Phase 0 holds the toad still and immortal for 3 s. Animation
                                // speed is then set back to 1 and the toad moves to phase 1.
                                case 0:
                                    SetForce(0.0f);
                                    isImmortal = true;
                                    if (tick >= 3)
                                    {
                                        MotionState = 1;
                                        SetAnimationSpeed(1.0f);
                                        tick = 0.0f;
                                    }
                                    break;
                                case 1:
                                    SetForce(0.0f);
                                    // Done once, 0.3 s into phase 1 and only if a sprite layer
                                    // handler exists. The toad is scaled to full size, and its
                                    // transparency follows whether the main player's seat has the
                                    // fire storm skill or a skill turret equipped.
                                    if (m_IsStageNotReady == true && tick >= 0.3f && m_SpriteLayerHandler != null)
                                    {
                                        m_SpriteLayerHandler.SetScaleValue(1);
                                        m_IsStageNotReady = false;
                                        bool is_storm_skill_equiped = GameClient.Instance.getSkillSystem().IsFireStorm(GameClient.Instance.getGameSystem().getMainPlayerSeat())
                                                                      || GameClient.Instance.getSkillSystem().IsEquipSkillTurrent(GameClient.Instance.getGameSystem().getMainPlayerSeat());                                        
                                        Transparent(is_storm_skill_equiped);
                                    }

                                    // The toad is pinned to the centre of the field on every frame
                                    // of phase 1, whatever force or steering would otherwise do.
                                    craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth / 2f, OceanKingGameData.conOceanHeight / 2f, 0.0f);
                                    // m_GoldenToadIsInto is not set in this method. Until it
                                    // becomes true, the toad stays pinned and immortal. When it
                                    // does, the toad becomes hittable, gets base thrust, and the
                                    // flag is cleared so this runs once.
                                    if (m_GoldenToadIsInto)
                                    {
                                        isImmortal = false;
                                        MotionState = 2;
                                        SetForce(FishType[(int)type].fSpeedForce);
                                        m_GoldenToadIsInto = false;
                                    }

                                    break;
                                case 2:
                                    // Sound toggle timer. It counts down by Time.deltaTime, not
                                    // ti. When it drops below zero, play and silence alternate:
                                    // the coin sound plays for 2.113 s, then there is 1.0 s of
                                    // quiet. Any negative overshoot is discarded. A timer of
                                    // exactly 0 neither counts down nor toggles.
                                    if (m_FishSoundTimer > 0)
                                    {
                                        m_FishSoundTimer -= Time.deltaTime;
                                    }
                                    if (m_FishSoundTimer < 0)
                                    {
                                        m_FishIsPlaySound = !m_FishIsPlaySound;
                                        m_FishSoundTimer = m_FishIsPlaySound ? 2.113f : 1.0f;
                                        if (m_FishIsPlaySound == true)
                                        {
                                            AudioManager.Instance.PlaySoundNoOverlapping("GoldenToad_Coins", false, 1.0f);
                                        }
                                        else
                                        {
                                            AudioManager.Instance.StopSound("GoldenToad_Coins");
                                        }
                                    }
                                    break;
                                case 3:
                                    break;
                                
                            }
                            // Phase 3 does nothing, but the edge check still runs in every phase,
                            // including while the toad is pinned to the centre.
                            if (EdgeCheck(0.6f))
                                return;
                            break;

                       

                        case enumFishType.enumType_FlatFish:
                            // FlatFish runs a 3.2 s cycle. Subtracting the period keeps the
                            // remainder in tick, and FlatRotate flips sign every cycle, so the
                            // turn at the end of each cycle alternates direction.
                            if (tick > 3.2f)
                            {
                                tick -= 3.2f;
                                FlatRotate *= -1;
                            }
                            // Thrust schedule within a cycle. Before 1 s it is base times (3 -
                            // tick), easing from 3x to 2x; at tick 0.5 it is 2.5x. From 1 to 2.1 s
                            // it is -200, and from 2.1 to 2.5 s it is -100. From 2.5 to 2.8 s no
                            // force is set. From 2.8 to 3.2 s there is a half-strength sideways
                            // push.
                            if (tick < 1.0f)
                                SetForce(FishType[(int)type].fSpeedForce * (3.0f - tick));
                            else if (tick < 2.1f)
                                SetForce(-200.0f);
                            else if (tick < 2.5f)
                                SetForce(-100.0f);
                            else if (tick > 2.8f && tick < 3.2f)
                                craft.Fa = new Vector3(FlatRotate * SteerForce * 0.5f, craft.Fa.y, craft.Fa.z);
                            if (EdgeCheck(0.5f))
                                return;
                            break;
                        case enumFishType.enumType_Army01:
                        case enumFishType.enumType_Army02:
                        case enumFishType.enumType_Army03:
                        case enumFishType.enumType_Army04:
                        case enumFishType.enumType_Army05:
                        case enumFishType.enumType_Army06:
                        case enumFishType.enumType_Army07:
                        case enumFishType.enumType_Army08:
                        case enumFishType.enumType_Army09:
                        case enumFishType.enumType_Army10:
                            switch (MotionState)
                            {
                                case 0:
                                    // Army fish wait fInitTime, then restart tick. The prepare
                                    // wait in phase 1 is therefore measured from the end of the
                                    // init wait, not from spawn.
                                    if (tick < fInitTime)
                                        break;
                                    tick = 0.0f;
                                    MotionState = 1;
                                    break;
                                case 1:
                                    if (tick < fPrepareTime)
                                        break;
                                    // After preparing, the fish scales in and gets base thrust.
                                    // tick is not reset on entering phase 2.
                                    ScaleIn(0.3f, 0.4f);
                                    SetForce(FishType[(int)type].fSpeedForce);
                                    MotionState = 2;
                                    break;
                                case 2:
                                    // Army fish only check the edge in phase 2, so they cannot be
                                    // removed for leaving before they start moving.
                                    if (EdgeCheck(1.0f))
                                        return;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case enumFishType.enumType_Butterfly:
                        case enumFishType.enumType_Lobster:
                        case enumFishType.enumType_LobsterKing:
                        case enumFishType.enumType_SingleLobster:
                            switch (MotionState)
                            {
                                case 0:
                                    // Once the prepare time passes, thrust starts and tick becomes
                                    // fPrepareTime - tick, which is zero or the small negated
                                    // overshoot. For example, prepare 1.0 reached at 1.02 gives
                                    // -0.02, so the 2 s weave delay counts from the start of the
                                    // swim.
                                    if (tick < fPrepareTime)
                                        break;
                                    SetForce(FishType[(int)type].fSpeedForce);
                                    tick = fPrepareTime - tick;
                                    MotionState = 1;
                                    break;
                                case 1:
                                    if (tick < 2)
                                        break;
                                    // Sideways weave: Fa.x = sin(tick) × SteerForce, repeating
                                    // every 2π seconds of tick. The edge check is also held back
                                    // until this 2 s mark.
                                    craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce, craft.Fa.y, craft.Fa.z);
                                    if (EdgeCheck(0.5f))
                                        return;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case enumFishType.enumType_Pixie:
                            switch (MotionState)
                            {
                                case 0:
                                    if (tick < fPrepareTime)
                                        break;
                                    SetForce(FishType[(int)type].fSpeedForce);
                                    tick = fPrepareTime - tick;
                                    // The weave direction is chosen once when the Pixie starts. It
                                    // is +1 when facing exactly 270° while above world y 0, or
                                    // exactly 90° while below it, and -1 otherwise. The float
                                    // comparisons are exact, so any other orientation gives -1.
                                    if ((craft.fOrientation == 270f && craft.transform.position.y > 0f) || 
                                        (craft.fOrientation == 90f && craft.transform.position.y < 0f))
                                        PixieUpDown = 1;
                                    else
                                        PixieUpDown = -1;
                                    MotionState = 1;
                                    break;
                                case 1:
                                    if (tick < 2)
                                        break;
                                    // Same sine weave as the lobster group, multiplied by the
                                    // chosen direction.
                                    craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce * PixieUpDown, craft.Fa.y, craft.Fa.z);
                                    if (EdgeCheck(0.5f))
                                        return;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case enumFishType.enumType_ZombieFish:
                            switch (MotionState)
                            {
                                case 0:
                                    // The zombie rushes in at 5x base thrust until it is inside
                                    // the middle half of the field (25% to 75% on both axes). It
                                    // then accepts commands in phase 1.
                                    SetForce(FishType[(int)type].fSpeedForce * 5.0f);
                                    if (craft.vPosition.x > (OceanKingGameData.conOceanWidth * 0.25f) &&
                                        craft.vPosition.x < (OceanKingGameData.conOceanWidth * 0.75f))
                                        if (craft.vPosition.y > (OceanKingGameData.conOceanHeight * 0.25f) &&
                                            craft.vPosition.y < (OceanKingGameData.conOceanHeight * 0.75f))
                                            MotionState = 1;
                                    break;
                                case 1:
                                    // m_ZombieState is a one-frame command set elsewhere. Move
                                    // gives 10x thrust, Slow gives -11x, and Stop zeroes speed and
                                    // force. It is reset to Idle right after, so each command is
                                    // applied on one frame only, and Idle leaves the force
                                    // untouched.
                                    switch (m_ZombieState)
                                    {
                                        case enumZombieState.Move:
                                            SetForce(FishType[(int)type].fSpeedForce * 10.0f);
                                            break;
                                        case enumZombieState.Slow:
                                            SetForce(FishType[(int)type].fSpeedForce * -11.0f);
                                            break;
                                        case enumZombieState.Stop:
                                            craft.fSpeed = 0.0f;
                                            SetForce(0.0f);
                                            break;
                                        default:
                                            break;
                                    }
                                    m_ZombieState = enumZombieState.Idle;
                                    if (EdgeCheck(0.5f))
                                        return;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case enumFishType.enumType_PufferFish:
                        case enumFishType.enumType_MantaRay:
                        case enumFishType.enumType_TreasureBowl:
                        case enumFishType.enumType_CakeFish:
                            // This group starts the sine weave after 2 s of tick. The edge check
                            // is held back until then.
                            if (tick < 2)
                                break;
                            craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce, craft.Fa.y, craft.Fa.z);
                            if (EdgeCheck(0.5f))
                                return;
                            break;
                        case enumFishType.enumType_SaintPatrick:
                            // The threshold is π/2, where sin reaches its peak of 1. The
                            // SaintPatrick weave therefore starts at full SteerForce sideways
                            // instead of at zero.
                            if (tick < 1.57079632679489661923132169163975)
                                break;
                            craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce, craft.Fa.y, craft.Fa.z);
                            if (EdgeCheck(0.5f))
                                return;
                            break;
                        case enumFishType.enumType_Octopus:
                            // Every 2 s of TickUint, the octopus gets an added impulse of ten
                            // times ThrustForce. This pulse runs from spawn, independent of the 1
                            // s gate on the weave below.
                            if (TickUint > 2.0f)
                            {
                                craft.SetAddForce(ThrustForce * 10.0f);
                                TickUint -= 2.0f;
                            }
                            if (tick < 1)
                                break;
                            craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce, craft.Fa.y, craft.Fa.z);
                            if (EdgeCheck(0.5f))
                                return;
                            break;
                        case enumFishType.enumType_SeaTurtle:
                        case enumFishType.enumType_TreasureTurtle:
                            // Every 2.666 s of TickUint, the turtle gets a fixed added force of
                            // 1400. Unlike the other weaving types, its weave applies from the
                            // first frame, and only the edge check waits for 1 s.
                            if (TickUint > 2.666f)
                            {
                                craft.SetAddForce(1400.0f);
                                TickUint -= 2.666f;
                            }
                            craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce, craft.Fa.y, craft.Fa.z);
                            if (tick < 1)
                                break;
                            if (EdgeCheck(0.5f))
                                return;
                            break;
                        case enumFishType.enumType_SmallJellyFish:
                            if (tick < 2)
                                break;
                            craft.Fa = new Vector3(Mathf.Sin(tick) * SteerForce, craft.Fa.y, craft.Fa.z);
                            // A true EdgeCheck here only breaks out of the switch, so, unlike most
                            // types, UpdateBodyEuler still runs on that frame.
                            if (EdgeCheck(0.5f))
                                break;
                            break;
                        case enumFishType.enumType_FlashShark:
                        case enumFishType.enumType_Gurnard:
                        default:
                            // Types with no case of their own land here. For the first 2 s nothing
                            // happens, so even a ZalnelinFish gets no force from this branch
                            // during that time.
                            if (tick < 2)
                                break;
                            if (EdgeCheck(0.5f))
                            {
                                // m_FlashFishCount is shared across all FlashSharks on the audio
                                // manager. Each one that leaves decrements it, and the shared line
                                // sound stops only when the count reaches zero or below. Zeroing
                                // m_FishSoundTimer halts this fish's toggle.
                                if (this.type == enumFishType.enumType_FlashShark)
                                {
                                    m_FishSoundTimer = 0;
                                    AudioManager.Instance.m_FlashFishCount--;
                                    if (AudioManager.Instance.m_FlashFishCount <= 0)
                                    {
                                        AudioManager.Instance.StopSound("22_flashline_main");
                                    }
                                }

                                // A ZalnelinFish's own sound is stopped when it leaves the field.
                                if (this.type == enumFishType.enumType_ZalnelinFish)
                                {
                                    m_FishSoundTimer = 0;
                                    m_ZalneLinFishCtrl.StopPlaySound();
                                }

                                return;
                            }

                            // The FlashShark toggle timer always flips between 2.113 s of sound
                            // and 1.0 s of silence. The play and stop calls are skipped while the
                            // shared count is zero or below.
                            if (this.type == enumFishType.enumType_FlashShark)
                            {
                                if (m_FishSoundTimer > 0)
                                {
                                    m_FishSoundTimer -= Time.deltaTime;
                                }
                                if (m_FishSoundTimer < 0)
                                {
                                    m_FishIsPlaySound = !m_FishIsPlaySound;
                                    m_FishSoundTimer = m_FishIsPlaySound ? 2.113f : 1.0f;
                                    if (AudioManager.Instance.m_FlashFishCount > 0)
                                    {
                                        if (m_FishIsPlaySound == true)
                                        {
                                            AudioManager.Instance.PlaySoundNoOverlapping("22_flashline_main", false, 1.0f);
                                        }
                                        else
                                        {
                                            AudioManager.Instance.StopSound("22_flashline_main");
                                        }
                                    }
                                }

                            }

                            if (this.type == enumFishType.enumType_ZalnelinFish)
                            {
                                // ZalnelinFish stands still until m_IsZalneLinFishInit is set, then
                                // moves at base force.
                                if (!m_IsZalneLinFishInit)
                                {
                                    SetForce(0.0f);
                                }
                                else
                                {
                                    SetForce(FishType[(int)type].fSpeedForce);
                                }

                                if (m_FishSoundTimer > 0)
                                {
                                    m_FishSoundTimer -= Time.deltaTime;
                                }
                                if (m_FishSoundTimer < 0)
                                {
                                    m_FishIsPlaySound = !m_FishIsPlaySound;
                                    // ZalnelinFish uses its own play and interval durations for
                                    // the same timer-driven toggle. The sound goes through its
                                    // controller, not the audio manager.
                                    m_FishSoundTimer = m_FishIsPlaySound ? m_ZalneLinFishSoundPlaySoundTime : m_ZalneLinFishSoundIntervalTime;
                                    if (m_FishIsPlaySound == true)
                                    {
                                        m_ZalneLinFishCtrl.PlaySoundWithLV();
                                    }
                                    else
                                    {
                                        m_ZalneLinFishCtrl.StopPlaySound();
                                    }
                                }
                            }

                            // After 15 s of tick, a KingAnglerFish gets a fixed thrust of 1500.
                            // This is set again on every later frame.
                            if (this.type == enumFishType.enumType_KingAnglerFish)
                            {
                                if (tick > 15)
                                {
                                    SetForce(1500);
                                }
                            }

                            break;
                        case enumFishType.enumType_MatryoshkaFish:
                            // Every m_fTimeTick seconds, the thrust is set to a random 0 to
                            // m_fSpeed times base. If m_fTimeTick is zero or negative, the
                            // condition holds on every frame and the subtraction never lowers
                            // TickUint.
                            if (TickUint >= m_fTimeTick)
                            {
                                TickUint -= m_fTimeTick;
                                float tt = UnityEngine.Random.Range(0.0f, (float)m_fSpeed);
                                SetForce(FishType[(int)type].fSpeedForce * tt);
                            }
                            // The shake restarts tick, so shakes recur every m_fShakeTime seconds
                            // of tick.
                            if (tick >= m_fShakeTime)
                            {
                                m_MatryoshkaFishCtrl.Shake();
                                tick = 0.0f;
                            }
                            if (EdgeCheck(0.6f))
                                return;
                            break;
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
                            // Combine types only wait 2 s and then check the edge, with no force
                            // or steering of their own here.
                            if (tick < 2)
                                break;
                            if (EdgeCheck(0.6f))
                                return;
                            if (this.type == enumFishType.enumType_KingAnglerFish)
                            {
                                if (tick > 15)
                                {
                                    SetForce(1500);
                                }
                            }
                            break;
                        case enumFishType.enumType_BombCrab:
                        case enumFishType.enumType_LaserCrab:
                        case enumFishType.enumType_DrillCrab:
                        case enumFishType.enumType_MultiBombCrab:
                        case enumFishType.enumType_WheelCrab:
                        case enumFishType.enumType_SerialDrillCrab:
                            switch (MotionState)
                            {
                                case 0:
                                    // Phase 0 moves at base speed until within 150 units of the
                                    // field centre. tick then restarts for the slow-down in phase
                                    // 1.
                                    m_CrabDistance = Vector3.Distance(craft.vPosition, new Vector3(OceanKingGameData.conOceanWidth / 2f, OceanKingGameData.conOceanHeight / 2f, 0));
                                    if (m_CrabDistance > 150)
                                    {
                                        SetForce(FishType[(int)type].fSpeedForce);
                                        SetAnimationSpeed(1.0f);
                                    }
                                    else
                                    {
                                        tick = 0;
                                        MotionState = 1;
                                    }
                                    break;
                                case 1:
                                    if (tick <= 3.0f)
                                    {
                                        m_CrabDistance = Vector3.Distance(craft.vPosition, new Vector3(OceanKingGameData.conOceanWidth / 2f, OceanKingGameData.conOceanHeight / 2f, 0));

                                        // For 3 s, thrust falls linearly from the current distance
                                        // to zero. For example, at 120 units and tick 1.5 it is
                                        // 60. The distance is measured again each frame, and the
                                        // animation slows from 0.75 to 0.25 at the same time.
                                        SetForce(m_CrabDistance - (tick / 3.0f) * m_CrabDistance);
                                        SetAnimationSpeed(0.75f - (tick / 3.0f) * 0.50f);
                                    }
                                    else
                                    {
                                        SetAnimationSpeed(0.25f);
                                    }
                                    // The crab rests until 6 s have passed since phase 1 began,
                                    // then turns.
                                    if (tick > 6.0f)
                                    {
                                        MotionState = 2;
                                        tick = 0;
                                    }
                                    break;
                                case 2:
                                case 3:
                                    // Phases 2 and 3 turn with a constant half-strength sideways
                                    // force for 1 s at animation speed 0.6. The crab then leaves
                                    // at base thrust and normal animation in phase 4, where
                                    // nothing more changes.
                                    craft.Fa = new Vector3(SteerForce * 0.5f, craft.Fa.y, craft.Fa.z);
                                    if (tick > 1.0f)
                                    {
                                        tick = 0;
                                        SetForce(FishType[(int)type].fSpeedForce);
                                        MotionState = 4;
                                        SetAnimationSpeed(1.0f);
                                    }
                                    else
                                    {
                                        SetAnimationSpeed(0.6f);
                                    }
                                    break;
                                case 4:
                                    break;
                            }
                            if (this.EdgeCheck(0.5f))
                                return;
                            break;
                        case enumFishType.enumType_KingLacoste:
                            // KingLacoste checks the edge first, so a fish that has left does not
                            // move again this frame.
                            if (this.EdgeCheck(0.5f))
                                return;
                            // Movement is scaled by ti × 60, so ChasePosition is the step for one
                            // frame at 60 fps. For example, ti 1/30 moves twice ChasePosition,
                            // further scaled by leavingAcceRatio.
                            craft.vPosition += ChasePosition * ti * 60.0f * leavingAcceRatio;
                            switch (MotionState)
                            {
                                case 0:
                                    // Phase 0 measures the vector from the fish to its target
                                    // player's position, converted into the fish's coordinate
                                    // space. Within 700 units, the fish commits to a bite.
                                    vTmp = JallaNia.MainGameHandler.Instance.GetPlayerPos(PlayerSeatID);
                                    vTmp = unity2Cocos(vTmp);
                                    vTmp = vTmp - craft.vPosition;
                                    if (vTmp.magnitude < 700f)
                                    {
                                        var player = ValriZo.GameClient.Instance.getPlayerSystem().getPlayer(PlayerSeatID);
                                        if (player != null)
                                        {
                                            SetAnimationState(EFishAnimaitonState.Bite, false);
                                            // The forward vector (0, 5, 0) is rotated by the
                                            // fish's orientation through fishDLL_VRotate2D, which
                                            // writes into rotateV, and that becomes the per-frame
                                            // chase step. This only happens if the seat has a
                                            // player, but phase 1 starts either way.
                                            vTmp.x = 0.0f;
                                            vTmp.y = 5.0f;
                                            vTmp.z = 0.0f;
                                            FishRbDll_Wrapper.fishDLL_VRotate2D(_pNativeObject,
                                              craft.fOrientation,
                                              vTmp,
                                              rotateV);

                                            ChasePosition = new Vector3(rotateV[0], rotateV[1], rotateV[2]);
                                        }
                                        tick = 0;
                                        MotionState = 1;
                                    }
                                    break;
                                case 1:
                                    // After 1.3 s, and only if the player still exists, the chase
                                    // step is reset to (0, 4, 0) rotated by the orientation. The
                                    // fish is raised to the Feature_top sorting layer.
                                    if (tick > 1.3)
                                    {
                                        MotionState = 2;
                                        var player = ValriZo.GameClient.Instance.getPlayerSystem().getPlayer(PlayerSeatID);
                                        if (player != null)
                                        {
                                            vTmp.x = 0.0f;
                                            vTmp.y = 4.0f;
                                            vTmp.z = 0.0f;
                                            FishRbDll_Wrapper.fishDLL_VRotate2D(_pNativeObject,
                              craft.fOrientation,
                              vTmp,
                              rotateV);

                                            ChasePosition = new Vector3(rotateV[0], rotateV[1], rotateV[2]);
                                            m_SpriteLayerHandler.SetSpriteSortLayerName("Feature_top");
                                        }

                                    }
                                    break;
                                case 2:
                                    // From 1.6 s the fish returns to the Fish sorting layer, and
                                    // from 2.0 s the swim animation is set again. Both repeat on
                                    // every later frame.
                                    if (tick > 1.6)
                                    {
                                        m_SpriteLayerHandler.SetSpriteSortLayerName("Fish");
                                    }

                                    if (tick > 2.0f)
                                    {
                                        this.SetAnimationState(EFishAnimaitonState.SWIM, true);
                                    }
                                    break;
                            }
                            // KingLacoste always returns, so UpdateBodyEuler never runs for it.
                            return;

                        case enumFishType.enumType_CHTanabataFish:
                            // Between 1 and 3 s the fish is held at the field centre.
                            if (tick > 1 && tick < 3)
                            {
                                craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth / 2f, OceanKingGameData.conOceanHeight / 2f, 0.0f);
                            }

                            // After 33 s of tick, the fish ends itself and asks the fish system to
                            // remove it by sid.
                            if (tick > 33.0f)
                            {
                                tick = 0;
                                End();
                                fishSys.FishOutRequest(sid);
                            }

                            break;

                        case enumFishType.enumType_FireDragon:
                            // FireDragon follows the same pattern as CHTanabataFish, with an 18 s
                            // lifetime.
                            if (tick > 1 && tick < 3)
                            {
                                craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth / 2f, OceanKingGameData.conOceanHeight / 2f, 0.0f);
                            }
                            if (tick > 18.0f)
                            {
                                tick = 0;
                                End();
                                fishSys.FishOutRequest(sid);
                            }
                            break;

                        case enumFishType.enumType_KingTaco_01:
                        case enumFishType.enumType_KingTaco_02:
                        case enumFishType.enumType_KingTaco_03:
                        case enumFishType.enumType_KingTaco_04:
                        case enumFishType.enumType_KingTaco_05:
                        case enumFishType.enumType_KingTaco_06:
                            //先根据场景状态判断,再显示
                            if (m_IsStageNotReady == true && tick >= 0.3f && m_SpriteLayerHandler != null)
                            {
                                m_SpriteLayerHandler.SetScaleValue(1);
                                m_IsStageNotReady = false;
                            }

                            // After 11 s of tick, the leave flag is set, on each frame from then
                            // on. No force or edge check is applied in this branch.
                            if (tick > 11)
                            {
                                m_IsKingTacoLeave = true;
                            }
                            

                            break;

                        case enumFishType.enumType_KingSpiderCrab:
                            // KingSpiderCrab follows an ellipse around the point (568, 320) scaled
                            // by the world scale, with radii rx and ry. ThrustForce is added to
                            // the angle th each frame, so it is a per-frame angular step in
                            // radians and a negative value reverses direction.
                            th += ThrustForce;
                            craft.vPosition = new Vector3(rx * Mathf.Cos(th) + 568 * JallaNia.BoundCalculater.WorldScale.x,
                                                          ry * Mathf.Sin(th) + 320 * JallaNia.BoundCalculater.WorldScale.y,
                                                          0.0f);
                            // Facing is the orbit angle in degrees minus 90. At th = 0 the crab
                            // sits at the right end of the ellipse with an orientation of -90.
                            craft.fOrientation = th * 180f / Mathf.PI - 90.0f;
                            // After 120 s alive, the leave starts once. lifeTick is reset and the
                            // skill system is notified.
                            if (lifeTick > 120f)
                            {
                                isSpecialLeave = true;
                                lifeTick = 0.0f;
                                GameClient.Instance.getSkillSystem().KingSpiderLeave();
                            }
                            // While leaving, every frame forces 8x base angular speed, fast
                            // animation, immortality and phase 5. Phase 5's switch case therefore
                            // runs in the same frame.
                            if (isSpecialLeave)
                            {
                                ThrustForce = FishType[(int)type].fSpeedForce * 8.0f;
                                SetAnimationSpeed(1.5f);
                                MotionState = 5;
                                tick = 0.0f;
                                iTick = 0;
                                isImmortal = true;
                            }
                            switch (MotionState)
                            {
                                case 0:
                                    if (tick >= 3)
                                    {
                                        if (UnityEngine.Random.Range(0, 1) == 0)
                                            ThrustForce = -ThrustForce;
                                        // After the 3 s entry, angular speed is set to twice base.
                                        // This value is what the crab runs with in phase 1.
                                        ThrustForce = FishType[(int)type].fSpeedForce * 2.0f;
                                        MotionState = 1;
                                        tick = 0.0f;
                                        iTick = 0;
                                        SetAnimationSpeed(2.0f);
                                    }
                                    break;
                                case 1:
                                    if (tick >= 3)
                                    {
                                        // After 3 s more, the crab settles to base angular speed
                                        // and normal animation on the Fish sorting layer.
                                        ThrustForce = FishType[(int)type].fSpeedForce;
                                        MotionState = 2;
                                        tick = 0.0f;
                                        iTick = 0;
                                        SetAnimationSpeed(1.0f);
                                        m_SpriteLayerHandler.SetSpriteSortLayerName("Fish");
                                    }
                                    break;
                                case 2:
                                    // After a 2 s quiet period, each frame has a 5 in 1000 chance
                                    // (0.5%) of a roar. The integer Random.Range excludes its
                                    // upper bound, so Range(0, 2) gives a 50% direction flip. A
                                    // roar restarts tick, so the quiet period begins again.
                                    if (tick > 2 && (UnityEngine.Random.Range(0, 1000) < 5))
                                    {
                                        if (UnityEngine.Random.Range(0, 2) == 0)
                                        {
                                            ThrustForce = -ThrustForce;
                                        }
                                        tick = 0.0f;
                                        iTick = 0;
                                        AudioManager.Instance.PlayOneShot("03_Kingcrab_Roar2", 1.0f);
                                    }
                                    break;
                                case 3:
                                    if (tick > 2)
                                    {
                                        // Phase 3 uses 5 in 500 (1%) per frame, so roars come
                                        // about twice as often as in phases 2 and 4.
                                        if (UnityEngine.Random.Range(0, 500) < 5)
                                        {
                                            if (UnityEngine.Random.Range(0, 2) == 0)
                                                ThrustForce = -ThrustForce;
                                            tick = 0.0f;
                                            iTick = 0;
                                            AudioManager.Instance.PlayOneShot("03_Kingcrab_Roar2", 1.0f);
                                        }
                                    }
                                    break;
                                case 4:
                                    if (tick > 2)
                                    {
                                        if (UnityEngine.Random.Range(0, 1000) < 5)
                                        {
                                            if (UnityEngine.Random.Range(0, 2) == 0)
                                                ThrustForce = -ThrustForce;
                                            tick = 0.0f;
                                            iTick = 0;
                                            AudioManager.Instance.PlayOneShot("03_Kingcrab_Roar2", 1.0f);
                                        }
                                    }
                                    break;
                                case 5:
                                    // While leaving, both radii grow 1.5% per frame. After 100
                                    // frames they are about 4.43 times larger, which carries the
                                    // crab out of the field so EdgeCheck can catch it.
                                    rx *= 1.015f;
                                    ry *= 1.015f;
                                    tick = 0;
                                    iTick = 0;
                                    break;
                                default:
                                    break;
                            }
                            if (EdgeCheck(0.5f))
                                return;
                            // KingSpiderCrab returns whatever EdgeCheck reports, so
                            // UpdateBodyEuler never runs for it.
                            return;

                        case enumFishType.enumType_JellyFish:
                            // On every frame whose iTick is a multiple of 180, a point 10 × rate
                            // behind the fish, opposite its velocity, at z 2, is written to the
                            // static SteerForOceanKing2D.vNewLobsterPos. All jellyfish share that
                            // field, so the last writer wins. A zero velocity normalizes to zero
                            // and gives the fish's own position.
                            if (iTick % (180) == 0)
                            {
                                d = -craft.vVelocity;
                                d.Normalize();
                                SteerForOceanKing2D.vNewLobsterPos = craft.vPosition + d * (10 * rate);
                                SteerForOceanKing2D.vNewLobsterPos.z = 2.0f;
                            }
                            // The edge check waits 180 frames, so the jellyfish cannot be removed
                            // for leaving before then.
                            if (iTick >= 180)
                            {
                                if (EdgeCheck(0.5f))
                                    return;
                            }
                            break;

                        case enumFishType.enumType_InkFish:
                            // This fires on exactly one frame: the one where tick crosses 3. For
                            // example, tick 2.99 plus ti 0.02 gives 3.01, and the previous value
                            // 2.99 is below 3. That frame gets a one-time added force of 3000.
                            if (tick >= 3 && tick - ti < 3)
                            {
                                craft.SetAddForce(3000.0f);
                            }
                            if (iTick >= 180)
                            {
                                if (EdgeCheck(0.5f))
                                    return;
                            }
                            break;

                         case enumFishType.enumType_DragonTurtle:
                            switch (MotionState)
                            {
                                case 0:
                                    // Phase 0 spins the turtle in, immortal, by vMove per frame
                                    // until it is strictly inside the field. It then starts the 4
                                    // s bounce phase.
                                    isImmortal = true;
                                    this.SetAnimationState(EFishAnimaitonState.SPIN, true);
                                    craft.vPosition += vMove;
                                    if (craft.vPosition.x > 0 && craft.vPosition.x < OceanKingGameData.conOceanWidth - 1 &&
                                        craft.vPosition.y > 0 && craft.vPosition.y < OceanKingGameData.conOceanHeight - 1)
                                    {
                                        tick = 0.0f;
                                        MotionState = 1;
                                    }
                                    break;
                                case 1:
                                    craft.vPosition += vMove;
                                    bOtherWhale = false;
                                    // Bounds are 0 to width - 1 and 0 to height - 1, with the
                                    // upper bound inclusive here. On a hit, the velocity component
                                    // is mirrored and the extra step below pulls the turtle back
                                    // in.
                                    if (craft.vPosition.x > 0 && craft.vPosition.x <= OceanKingGameData.conOceanWidth - 1)
                                    { }
                                    else
                                    {
                                        vMove = new Vector3(-vMove.x, vMove.y, vMove.z);
                                        bOtherWhale = true;
                                    }
                                    if (craft.vPosition.y > 0 && craft.vPosition.y <= OceanKingGameData.conOceanHeight - 1)
                                    { }
                                    else
                                    {
                                        vMove = new Vector3(vMove.x, -vMove.y, vMove.z);
                                        bOtherWhale = true;
                                    }
                                    if (bOtherWhale)
                                    {
                                        craft.vPosition += vMove;
                                        //震动动画表现 ************************************************
                                        if (m_MainCamera == null)
                                        {
                                            m_MainCamera = Camera.main;
                                        }

                                        // Each bounce shakes the main camera for 0.4 s, 15 units
                                        // on x and y, vibrato 10 and randomness 90. On completion
                                        // the camera's x/y position is reset. Camera.main is
                                        // cached on first use.
                                        m_MainCamera.DOShakePosition(0.4f, new Vector3(15, 15, 0), 10, 90, false)
                                                    .SetEase(Ease.OutExpo)
                                                    .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);
                                    }
                                    if (tick > 4.0f)
                                    {
                                        tick = 0;
                                        MotionState = 2;
                                    }
                                    break;
                                case 2:
                                    if (tick < 0.6f)
                                    {
                                        // Over the 0.6 s slow-down, animation speed falls as 1 -
                                        // tick/0.8, from 1 to 0.25. vMove loses 10% per frame,
                                        // which is about 2% left after 36 frames at 60 fps.
                                        // Bounces and shakes still apply.
                                        float t = 1.0f - tick / 0.8f;
                                        this.SetAnimationSpeed(t);

                                        vMove *= 0.9f;
                                        craft.vPosition += vMove;
                                        bOtherWhale = false;
                                        if (craft.vPosition.x > 0 && craft.vPosition.x <= OceanKingGameData.conOceanWidth - 1)
                                        { }
                                        else
                                        {
                                            vMove = new Vector3(-vMove.x, vMove.y, vMove.z);
                                            bOtherWhale = true;
                                        }
                                        if (craft.vPosition.y > 0 && craft.vPosition.y <= OceanKingGameData.conOceanHeight - 1)
                                        { }
                                        else
                                        {
                                            vMove = new Vector3(vMove.x, -vMove.y, vMove.z);
                                            bOtherWhale = true;
                                        }
                                        if (bOtherWhale)
                                        {
                                            craft.vPosition += vMove;
                                            //震动动画表现 ************************************************
                                            if (m_MainCamera == null)
                                            {
                                                m_MainCamera = Camera.main;
                                            }

                                            m_MainCamera.DOShakePosition(0.4f, new Vector3(15, 15, 0), 10, 90, false)
                                                        .SetEase(Ease.OutExpo)
                                                        .OnComplete(UnityExtensionMethods.ResetMainCameraPositionXY);

                                        }
                                    }
                                    else
                                    {
                                        // Once slowed, the turtle plays the spit-fire animation
                                        // and faces the field centre. Orientation is atan2 in
                                        // degrees minus 90. It also becomes hittable.
                                        SetAnimationState(EFishAnimaitonState.SPITFIRE, 1, false);
                                        vTmp = new Vector3(OceanKingGameData.conOceanWidth / 2f - craft.vPosition.x,
                                                           OceanKingGameData.conOceanHeight / 2f - craft.vPosition.y,
                                                           0.0f);
                                        craft.fOrientation = FishRigidBody2D.RadiansToDegrees(Mathf.Atan2(vTmp.y, vTmp.x)) - 90;
                                        IsSpitFireEnd = false;
                                        isImmortal = false;

                                        vTmp = new Vector3(OceanKingGameData.conOceanWidth / 2f - craft.vPosition.x,
                                                           OceanKingGameData.conOceanHeight / 2f - craft.vPosition.y,
                                                           0.0f);
                                        // The walk direction is the unit vector toward the centre,
                                        // times 5 per frame.
                                        vMove = vTmp;
                                        vMove.Normalize();
                                        vMove *= 5;
                                        tick = 0;
                                        MotionState = 3;
                                    }
                                    break;
                                case 3:
                                    // The turtle stays put until IsSpitFireEnd is true and
                                    // m_dragonTurtleWalkState is 1, both set outside this method.
                                    // It then walks by vMove each frame until EdgeCheck removes
                                    // it.
                                    if (IsSpitFireEnd && m_dragonTurtleWalkState == 1)
                                    {
                                        craft.vPosition += vMove;
                                    }
                                    if (EdgeCheck(0.5f))
                                        return;
                                    break;
                            }
                            // DragonTurtle always returns, so UpdateBodyEuler never runs for it.
                            return;
                    }
                    break;

                case enumFishState.enumFishGeting:
                    switch (type)
                    {
                        default:
                            switch (MotionState)
                            {
                                // In the getting state the default path spends one frame each in
                                // phases 0 and 1. From phase 2 it pushes sideways with
                                // DieSteerForce until tick reaches DieStayTime, then ends the fish
                                // and returns without a body update.
                                case 0:
                                    MotionState = 1;
                                    break;
                                case 1:
                                    MotionState = 2;
                                    break;
                                case 2:

                                    if (tick < DieStayTime)
                                        craft.Fa = new Vector3(DieSteerForce, craft.Fa.y, craft.Fa.z);
                                    else
                                    {
                                        End();
                                        return;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;

                        case enumFishType.enumType_KingTaco_01:
                        case enumFishType.enumType_KingTaco_02:
                        case enumFishType.enumType_KingTaco_03:
                        case enumFishType.enumType_KingTaco_04:
                        case enumFishType.enumType_KingTaco_05:
                        case enumFishType.enumType_KingTaco_06:
                            // The checks are ordered. End runs once at DieStayTime and moves to
                            // phase 1. 2.8 s before that, a fade starts once, and the sprite scale
                            // is zeroed 2.8 s later through a delayed call. The 15 s fallback is
                            // reached only when neither applies, so with a DieStayTime above 15 it
                            // ends the fish before the fade branch is reached.
                            if (MotionState == 0 && tick > DieStayTime)
                            {
                                End();
                                MotionState = 1;
                            }
                            else if (MotionState == 0 && tick > DieStayTime - 2.8f && m_IsKingTacoFadeOut == false)
                            {
                                m_IsKingTacoFadeOut = true;
                                
                                DOVirtual.DelayedCall(2.8f, () => {
                                    if (m_SpriteLayerHandler != null)
                                        m_SpriteLayerHandler.SetScaleValue(0);
                                });

                                FadeOut();
                            }
                            else if (tick > 15.0f)
                            {
                                End();
                            }
                            break;

                        case enumFishType.enumType_ZalnelinFish:
                            // While captured, the catch animation is requested on every frame
                            // until DieStayTime, and then the fish ends.
                            if (tick < DieStayTime)
                            {
                                m_ZalneLinFishCtrl.PlayCatchAnimation();
                            }
                            else
                            {
                                End();
                                return;
                            }
                            break;

                        case enumFishType.enumType_FireDragon:
                            // A FireDragon in the getting state does nothing here. Only its own
                            // moving-state timer or outside code ends it.
                            break;

                        case enumFishType.enumType_FireStorm:
                            // FireStorm logs tick on every frame and ends after 2.5 s.
                            if (tick > 2.5f)
                            {
                                Debug.LogError("enumType_FireStorm   end");
                                this.End();
                            }
                            else
                            {
                                Debug.LogError(tick);
                            }
                            break;
                    }
                    break;
                case enumFishState.enumFishLocked:
                    // A locked fish is pulled toward a point offset from its killer's seat
                    // position: +160 on y for seats 0 and 1, -155 for higher seats. The point is
                    // converted into the fish's coordinate space.
                    if (tick < this.TotalTick)
                    {
                        craft.Fa = new Vector3(DieSteerForce, craft.Fa.y, craft.Fa.z);
                        pos = JallaNia.MainGameHandler.Instance.GetPlayerPos(KillPlayerSeatID);
                        pos += new Vector3(0f, KillPlayerSeatID <= 1 ? 160 : -155f, 0);                        
                        pos = unity2Cocos(pos);
                        vTmp = pos - craft.vPosition;
                        float disss = vTmp.magnitude ;
                        // Speed is proportional to distance. Beyond 110 it is distance / 0.3 per
                        // second: at 300 units and ti 0.016 the step is 16. Within 110 it is 0.8 ×
                        // distance: at 100 units the step is 1.28. The far branch overshoots if ti
                        // exceeds 0.3.
                        if (disss > 110)
                        {
                            float vvvv = disss / 0.3f;
                            vTmp.Normalize();
                            vTmp *= vvvv * ti;
                            craft.vPosition += vTmp;
                        }
                        else
                        {
                            float vvv = disss * 0.8f;
                            vTmp.Normalize();
                            vTmp *= vvv * ti;
                            craft.vPosition += vTmp;
                        }
                    }
                    else
                    {
                        // When TotalTick runs out, the state is set back to moving before End is
                        // called.
                        Debug.LogWarning("enumFishLocked.MotionState:" + MotionState.ToString() + ", tick" + tick.ToString());
                        state = enumFishState.enumFishMoving;
                        End();
                    }
                    break;
                case enumFishState.enumFishCatched:
                    // A catched fish only receives the constant sideways DieSteerForce each frame.
                    craft.Fa = new Vector3(DieSteerForce, craft.Fa.y, craft.Fa.z);
                    break;
                case enumFishState.enumFishCatching:
                    break;
            }

            // Reached only by paths that break rather than return, so types that return above
            // never reach it in that frame.
            craft.UpdateBodyEuler(ti);

        }
    }
}
