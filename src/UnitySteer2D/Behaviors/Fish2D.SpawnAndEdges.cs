/*
 * Runs the lifecycle and edge handling of a single pooled 2D fish. InitSetAnimation sets the first
 * animation and animation-event handlers for each fish type. InitCraft fills the `craft` physics
 * body from the size tables. EdgeCheck, FishInEdge and MoveToScreenOut test or move
 * `craft.vPosition` against the ocean rectangle. Edge exits either wrap the fish to the far side,
 * start a back-swim turn through CheckBackSwimAngle and BackSwinCheck, or call End and send a
 * fish-out request. End resets shared flags and returns the object to its SpawnPool. The catch
 * methods and the FireStorm, LuckyCat and blow-up moves zero the steering force, change `state`
 * and run DOTween moves for scripted deaths.
 */
namespace UnitySteer2D.Behaviors
{
	using System;
	using UnityEngine;
    using DG.Tweening;
    using UnitySteer2D;
    using UnitySteer2D.Behaviors;
    using JallaNia;
	using PathologicalGames;
	using ValriZo;

	// One individual fish
	public partial class Fish2D : MonoBehaviour
	{
        /// <summary>
        /// Chooses the opening animation by `type`. Handlers are always removed before they are
        /// added, so a pooled fish that runs this again holds each handler once. Golden Toad and
        /// King Taco start in INTO with `m_IsStageNotReady` set. Types not listed fall through to a
        /// plain SWIM.
        /// </summary>
        private void InitSetAnimation()
        {
            if (type == enumFishType.enumType_DragonTurtle)
            {
                SetAnimationState(EFishAnimaitonState.SPIN);
            }
            else if (type == enumFishType.enumType_FireDragon)
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1.0f, false);
            }
            else if (type == enumFishType.enumType_HumpbackWhale)
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1.2f);
            }
            else if(type == enumFishType.enumType_JackOLantern)
            {
                SetAnimationSpeed(1.0f);
            }
            else if (type == enumFishType.enumType_LuckyCat)
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1.0f);
                m_AnimatorHandler.RemoveAnimEndEvent(0, OnLuckyCatAnimEnd);
                m_AnimatorHandler.RemoveAnimEvent(0, OnLuckyCatAnimEvent);
                m_AnimatorHandler.AddAnimEndEvent(0, OnLuckyCatAnimEnd);
                m_AnimatorHandler.AddAnimEvent(0, OnLuckyCatAnimEvent);
            }
            else if (type == enumFishType.enumType_CHTanabataFish)
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1.0f, false);
                m_AnimatorHandler.RemoveAnimEvent(0, OnCHTanabataAnimEvent);
                m_AnimatorHandler.AddAnimEvent(0, OnCHTanabataAnimEvent);
            }
            else if (type == enumFishType.enumType_GoldenToad)
            {
                SetAnimationState(EFishAnimaitonState.INTO, 0f, false);
                m_AnimatorHandler.RemoveAnimEndEvent(0, OnGolderToadAnimEnd);    
                m_AnimatorHandler.AddAnimEndEvent(0, OnGolderToadAnimEnd);
                m_IsStageNotReady = true;
                m_GoldenToadIsInto = false;
            }
            else if (type == enumFishType.enumType_MatryoshkaFish)
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1.0f);
                m_AnimatorHandler.RemoveAnimEndEvent(0, OnMatryoshkaFishAnimEnd);
                m_AnimatorHandler.AddAnimEndEvent(0, OnMatryoshkaFishAnimEnd);
            }
            else if (type == enumFishType.enumType_ZombieFish)
            {
                SetAnimationState(EFishAnimaitonState.SWIM, 1.0f);
                m_AnimatorHandler.RemoveAnimEvent(0, OnZombieFishAnimEvent);
                m_AnimatorHandler.AddAnimEvent(0, OnZombieFishAnimEvent);
            }
            else if (IsKingTaco())
            {
                isImmortal = true;

                m_AnimatorHandler.RemoveAnimEndEvent(0, OnTacoAnimEnd);
                m_AnimatorHandler.AddAnimEndEvent(0, OnTacoAnimEnd);
                SetAnimationState(EFishAnimaitonState.INTO, 1.0f, false);
                m_IsStageNotReady = true;
            }
            else if(type == enumFishType.enumType_Fish2019)
            {
                // Players with a seat index above 1 get the SWIM2 variant; seats 0 and 1 get SWIM.
                if (GameClient.Instance.getPlayerSystem().getMainPlayer().seat > 1)
                {
                    SetAnimationState(EFishAnimaitonState.SWIM2, 1.0f, true);
                }
               else
                {
                    SetAnimationState(EFishAnimaitonState.SWIM, 1.0f, true);
                }
            }
            else if (type == enumFishType.enumType_KingSpiderCrab)
            {
                // When the skill system syncs this crab, it appears at once at full size, mortal,
                // on the "Fish" layer. Otherwise it grows in over six seconds and stays immortal
                // until that tween completes.
                if(GameClient.Instance.getSkillSystem().KingSpiderSyncFish(this.sid,this))
                {
                    gameObject.transform.localScale = Vector3.one;
                    isImmortal = false;
                    m_SpriteLayerHandler.SetSpriteSortLayerName("Fish");
                }
               else
                {
                    isImmortal = true;
                    gameObject.transform.DOScale(1.0f, 6f).SetEase(Ease.InQuart).OnComplete(() =>
                    {
                        // Turns the crab transparent on completion only if the main player's seat
                        // has a fire storm or an equipped turret skill active.
                        bool b = false; 
                        b = GameClient.Instance.getSkillSystem().IsFireStorm(GameClient.Instance.getGameSystem().getMainPlayerSeat()) ||
                            GameClient.Instance.getSkillSystem().IsEquipSkillTurrent(GameClient.Instance.getGameSystem().getMainPlayerSeat());

                        Transparent(b);
                        isImmortal = false;
                    });
                    // Plays at half speed on the "Feature_back" layer while growing, and puts the
                    // collider handler in king-spider state 0.
                    SetAnimationSpeed(0.5f);
                    m_SpriteLayerHandler.SetSpriteSortLayerName("Feature_back");
                    SetAnimationState(EFishAnimaitonState.SWIM, 1.0f, true);
                    KingSpiderColloderHandler colloderHandler = this.m_ColliderHandler as KingSpiderColloderHandler;
                    colloderHandler.SetKingSpiderState(0);
                }
            }
            else
            {
                SetAnimationState(EFishAnimaitonState.SWIM);
            }
        }

        /// <summary>
        /// Called by the pool when it hands out this instance; the stored pool is what Despawn
        /// later returns the object to.
        /// </summary>
        public void OnSpawned(PathologicalGames.SpawnPool Pool)
        {
            m_SpawnPool = Pool;
        }

        /// <summary>
        /// Drops the server-id mapping first, then returns the fish to its pool with tweens
        /// finished. A fish that was never spawned from a pool is destroyed instead.
        /// </summary>
        public void Despawn()
        {
            FishMaintainer.Instance.RemoveFishServerID(this);
            if (m_SpawnPool != null)
            {
                FinishDoTween();
                m_SpawnPool.Despawn(transform, m_SpawnPool.transform);
            } else {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Clearing the pool reference means the next OnSpawned must set it again before Despawn
        /// can reuse the object.
        /// </summary>
        private void OnDespawned(PathologicalGames.SpawnPool Pool)
        {
            m_SpawnPool = null;
        }

        /// <summary>
        /// The idle guard makes repeated calls harmless: the first call sets idle, and every later
        /// call returns at once. The craft is parked at five times the ocean width and height, well
        /// outside every edge test in this file, so stale steering cannot pull it back into view.
        /// </summary>
        public void End()
        {
            if (state == enumFishState.enumFishIdle) return;

            FishMaintainer.Instance.OnFishDesSpawned(this);
            state = enumFishState.enumFishIdle;
            craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth * 5f, OceanKingGameData.conOceanHeight * 5f, 0);

            // Unhooks animation listeners so a reused fish does not keep callbacks from its last
            // life.
            FishAnimationEventListener listener = GetComponentInChildren<FishAnimationEventListener>();
            if (listener != null)
            {
                listener.SpitFireEnd.RemoveListener(OnSpitFireEnd);
                listener.CowerEnd.RemoveListener(OnCowerEnd);
                listener.MoveFoward.RemoveListener(OnMoveForward);
            }

            if (m_FishDialogue != null)
            {
                m_FishDialogue.End();
            }

            if (type == enumFishType.enumType_LuckyCat)
            {
                JallaNia.AudioManager.Instance.StopSound("01_FortuneCat_Move");
                JallaNia.AudioManager.Instance.StopSound("02_FortuneCat_Shrink");
                JallaNia.AudioManager.Instance.StopSound("03_Bell_Move");
                JallaNia.AudioManager.Instance.StopSound("04_Bell_Enlarge");
            }

            // Clears per-life flags and status effects so the next spawn starts with default
            // behaviour.
            isDragonDead = false;
            isImmortal = false;
            RemoveFrozenState();
            RemoveParalysisState();
            isBurn = false;
            isBackSwim = false;
            targetRadiusChecker = null;
            m_IsZalneLinFishInit = false;

            // King Taco and Golden Toad are reset to INTO at scale 0, matching the hidden intro
            // pose that InitSetAnimation expects.
            if (IsKingTaco())
            {
                SetAnimationState(EFishAnimaitonState.INTO, 0f, false);
                if (TacoLockObj != null)
                {
                    TacoLockObj.SetActive(false);
                }
                if (m_SpriteLayerHandler != null)
                {
                    m_SpriteLayerHandler.SetScaleValue(0f);
                }
            }
            else if (type == enumFishType.enumType_GoldenToad)
            {
                SetAnimationState(EFishAnimaitonState.INTO, false);
                if (m_SpriteLayerHandler != null)
                {
                    m_SpriteLayerHandler.SetScaleValue(0f);
                }
            }

            // Keeps the shared thunder bonus list from holding the id of a fish that has gone.
            if (m_Thunder2BonusChoose != null)
            {
                FishMaintainer.Instance.m_ThunderTwoBonusChooseFishList.Remove(sid);
            }

            // Despawns before resetting scale so the pooled object comes back at scale 1, or at
            // 1.3 for the FIFA fish, whatever tween it was in.
            Despawn();
            DOTween.Pause(transform);
            transform.localScale = Vector3.one;
            if (type == enumFishType.enumType_FifaFish)
            {
                transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            }
        }

        /// <summary>
        /// Must run after `kind`, `type`, `rate` and the sprite scale are known, because memset0
        /// clears the craft first and every size comes from them. Length uses the sprite's Y scale
        /// and width its X scale, so a non-uniform sprite scale shapes the body.
        /// </summary>
        public void InitCraft(Vector3 vPosition, float fOrientation, float ThrustForce)
        {
            craft.memset0();

            craft.fLength = FishKind[(int)kind].fLength * rate * m_SpriteLayerHandler.MainScale.y;
            craft.fWidth = FishKind[(int)kind].fWidth * rate * m_SpriteLayerHandler.MainScale.x;

            // Separation distance grows with body length, e.g. fLength 80 with factor 1.5 gives
            // 120.
            SeparationDis = craft.fLength * FishType[(int)type].SeparationFactor;

            craft.fMass = 2.0f;

            craft.fInertia = 1.0f;
            craft.fInertiaInverse = 1.0f / craft.fInertia;

            craft.ProjectedArea = FishType[(int)type].ProjectArea;

            // With fLktx 8 the points come to CD (0, -0.96), CT (0, -4), CPT (-2, 4) and CST (2,
            // 4).
            float fLktx = 8;
            craft.CD = new Vector3(0, -0.12f * fLktx, 0);
            craft.CT = new Vector3(0, -0.5f * fLktx, 0);
            craft.CPT = new Vector3(-0.5f * fLktx / 2.0f, 0.5f * fLktx, 0);
            craft.CST = new Vector3(0.5f * fLktx / 2.0f, 0.5f * fLktx, 0);

            // The passed thrust is raised by half, e.g. 100 becomes 150.
            craft.ThrustForce = ThrustForce * 1.5f;
            craft.fOrientation = fOrientation;
            craft.vPosition = vPosition;

            // Pa sits half a body length along local Y, e.g. 40 for fLength 80.
            craft.Pa = new Vector3(0, craft.fLength / 2.0f, 0);
        }

        /// <summary>
        /// Moves the fish backwards along its velocity to just beyond the nearest ocean edge behind
        /// it, after one physics step of about a 60 fps frame. Idle fish are left where they are.
        /// </summary>
        public void MoveToScreenOut()
        {
            if (state == enumFishState.enumFishIdle) return;

            craft.UpdateBodyEuler(0.016000000759959221);

            Vector3 vOut = craft.vPosition;
            Vector3 vDir = -craft.vVelocity;
            vDir.Normalize();

            float fOrientation = craft.fOrientation;

            // Folds the orientation into 0 to 90 degrees so sin and cos give positive
            // half-extents. For example 120 becomes 60, 200 becomes 20 and 300 becomes 60; values
            // below 0 or at 360 and above are left unchanged.
            if ((fOrientation > 90 && fOrientation < 180))
                fOrientation = 180 - fOrientation;
            else if ((fOrientation >= 180 && fOrientation < 270))
                fOrientation -= 180;
            else if ((fOrientation >= 270 && fOrientation < 360))
                fOrientation = 360 - fOrientation;

            // dx and dy are the rotated half-extents of the body box. At 0 degrees with length 100
            // and width 40, dx = 20 and dy = 50. The Humpback Whale drops the width term.
            float yRatio = 0.5f;
            float xRatio = 0.5f;
            if (type == enumFishType.enumType_HumpbackWhale)
                xRatio = 0.0f;

            float dx = craft.fLength * yRatio * Mathf.Sin(fOrientation * Mathf.Deg2Rad) +
                            craft.fWidth * xRatio * Mathf.Cos(fOrientation * Mathf.Deg2Rad);
            float dy = craft.fLength * yRatio * Mathf.Cos(fOrientation * Mathf.Deg2Rad) +
                         craft.fWidth * xRatio * Mathf.Sin(fOrientation * Mathf.Deg2Rad);

            float t1 = 0;
            float t2 = 0;

            // t1 and t2 are distances along vDir to the x and y boundaries, each pushed out by the
            // half-extent. For vDir.x < 0 the target is x = -dx; for vDir.x > 0 it is width + dx.
            // A zero component leaves its distance at 0.
            if (vDir.x > 0)
                t1 = (OceanKingGameData.conOceanWidth + dx - craft.vPosition.x) / vDir.x;
            else if (vDir.x < 0)
                t1 = (craft.vPosition.x + dx) / (-vDir.x);

            if (vDir.y > 0)
                t2 = (OceanKingGameData.conOceanHeight + dy - craft.vPosition.y) / vDir.y;
            else if (vDir.y < 0)
                t2 = (craft.vPosition.y + dy) / (-vDir.y);

            // A zero distance means no crossing on that axis, so the other one is used. Otherwise
            // the smaller distance wins, because that edge is reached first. If both are zero the
            // position does not change.
            if (t2 == 0)
            {
                vOut.x = craft.vPosition.x + vDir.x * t1;
                vOut.y = craft.vPosition.y + vDir.y * t1;
            }
            else if (t1 == 0)
            {
                vOut.x = craft.vPosition.x + vDir.x * t2;
                vOut.y = craft.vPosition.y + vDir.y * t2;
            }
            else if (t1 < t2)
            {
                vOut.x = craft.vPosition.x + vDir.x * t1;
                vOut.y = craft.vPosition.y + vDir.y * t1;
            }
            else
            {
                vOut.x = craft.vPosition.x + vDir.x * t2;
                vOut.y = craft.vPosition.y + vDir.y * t2;
            }

            // Both the Unity transform and the craft are set, so rendering and physics agree on
            // the new spot.
            transform.position = cocos2Unity(vOut);
            craft.vPosition = vOut;
        }

        /// <summary>
        /// Ends the FIFA fish once it is a full body length outside any side, sending the fish-out
        /// request first. Because End sets the state to idle, the y tests cannot send a second
        /// request after an x exit in the same call.
        /// </summary>
        public void FifaFishEdgeCheck(float SizeFactor)
        {
            FishSystem fs = (FishSystem)Global.Instance.GameClient().getSystem("fish");
            if (craft.vPosition.x < -craft.fLength)
            {
                if (state == enumFishState.enumFishMoving)
                {
                    fs.FishOutRequest(sid);
                    End();
                }
            }
            else if (craft.vPosition.x > OceanKingGameData.conOceanWidth + craft.fLength)
            {
                if (state == enumFishState.enumFishMoving)
                {
                    fs.FishOutRequest(sid);
                    End();
                }
            }

            if (craft.vPosition.y < -craft.fLength)
            {
                if (state == enumFishState.enumFishMoving)
                {
                    fs.FishOutRequest(sid);
                    End();
                }
            }
            else if (craft.vPosition.y > OceanKingGameData.conOceanHeight + craft.fLength)
            {
                if (state == enumFishState.enumFishMoving)
                {
                    fs.FishOutRequest(sid);
                    End();
                }
            }
        }

        /// <summary>
        /// Returns true only when the fish is ended here. Non-ending exits wrap the fish to the
        /// opposite side and return false.
        /// </summary>
        public bool EdgeCheck(float SizeFactor, bool bEnd)
        {
            // During back-swim the margin becomes a fixed 150 units inside the ocean. For example,
            // fLength 100 gives SizeFactor -1.5, so the left test fires when x < 150 and the right
            // test when x > width - 150.
            if (BackSwimCount > 0)
                SizeFactor = -(150 / craft.fLength);
            FishSystem fs = (FishSystem)Global.Instance.GameClient().getSystem("fish");
            Vector3 middlePosition= new Vector3(OceanKingGameData.conOceanWidth / 2, OceanKingGameData.conOceanHeight / 2, 0)-craft.vPosition;

            // A fish heading toward the centre is never treated as exiting, even outside the
            // bounds; this lets entering fish come in from beyond the edge.
            if (Vector3.Dot(craft.vVelocity.normalized, middlePosition.normalized) > 0)
                return false;
                            
            if (craft.vPosition.x < -craft.fLength * SizeFactor)
            {               
                // Only a moving fish asked to end can leave. With back-swims left, it turns around
                // instead, passing the edge angle: 180 for left, 0 for right, 90 for bottom, 270
                // for top.
                if (bEnd == true && state == enumFishState.enumFishMoving)
                {
                    if (BackSwimCount > 0)
                    {
                        CheckBackSwimAngle(180);
                        return false;
                    }
                 
                    // Bomb Crab and Fire Storm save their exit position first, so FireStormMove
                    // and ReadyToBlowUp can bring them back from that spot after they have been
                    // deactivated.
                    if (type == enumFishType.enumType_BombCrab || type == enumFishType.enumType_FireStorm)
                        FishMaintainer.Instance.AddTempPositionData(this);

                    End();
                    fs.FishOutRequest(sid);
                    return true;
                }

                // Wraps to the right side, the same margin beyond the far edge, and resets the
                // craft's motion state.
                float vx = OceanKingGameData.conOceanWidth + craft.fLength * SizeFactor;
                float vy = craft.vPosition.y;
                float vz = craft.vPosition.z;
                craft.vPosition = new Vector3(vx, vy, vz);

                craft.reset();
                return false;
            }
            else if (craft.vPosition.x > OceanKingGameData.conOceanWidth + craft.fLength * SizeFactor)
            {
                if (bEnd == true && state == enumFishState.enumFishMoving)
                {
                    if (BackSwimCount > 0)
                    {
                        CheckBackSwimAngle(0);
                        return false;
                    }

                    if (type == enumFishType.enumType_BombCrab || type == enumFishType.enumType_FireStorm)
                        FishMaintainer.Instance.AddTempPositionData(this);

                    End();
                    fs.FishOutRequest(sid);
                    return true;
                }

                float vx = -craft.fLength * SizeFactor;
                float vy = craft.vPosition.y;
                float vz = craft.vPosition.z;
                craft.vPosition = new Vector3(vx, vy, vz);

                craft.reset();
                return false;
            }
            
            // The y tests run only if neither x test fired, so one call handles at most one edge.
            if (craft.vPosition.y < -craft.fLength * SizeFactor)
            {
                if (bEnd == true && state == enumFishState.enumFishMoving)
                {
                    if (BackSwimCount > 0)
                    {
                        CheckBackSwimAngle(90);
                        return false;
                    }

                    if (type == enumFishType.enumType_BombCrab || type == enumFishType.enumType_FireStorm)
                        FishMaintainer.Instance.AddTempPositionData(this);

                    End();
                    fs.FishOutRequest(sid);
                    return true;
                }

                float vx = craft.vPosition.x;
                float vy = OceanKingGameData.conOceanHeight + craft.fLength * SizeFactor;
                float vz = craft.vPosition.z;
                craft.vPosition = new Vector3(vx, vy, vz);
                craft.reset();
                return false;
            }
            else if (craft.vPosition.y > OceanKingGameData.conOceanHeight + craft.fLength * SizeFactor)
            {
                if (bEnd == true && state == enumFishState.enumFishMoving)
                {
                    if (BackSwimCount > 0)
                    {
                        CheckBackSwimAngle(270);
                        return false;
                    }

                    if (type == enumFishType.enumType_BombCrab || type == enumFishType.enumType_FireStorm)
                        FishMaintainer.Instance.AddTempPositionData(this);

                    End();

                    fs.FishOutRequest(sid);
                    return true;
                }

                float vx = craft.vPosition.x;
                float vy = -craft.fLength * SizeFactor;
                float vz = craft.vPosition.z;
                craft.vPosition = new Vector3(vx, vy, vz);
                craft.reset();
                return false;
			}
            return false;
        } // end EdgeCheck

        /// <summary>
        /// Returns true on every call while a back-swim is active, including the call that ends it,
        /// and false otherwise. Each active call nudges `craft.Fa.x` by `rotateBack` until the
        /// velocity points near the ocean centre.
        /// </summary>
        private bool BackSwinCheck()
        {
            if (isBackSwim)
            {
                Vector3 middlePosition = new Vector3(OceanKingGameData.conOceanWidth / 2, OceanKingGameData.conOceanHeight / 2, 0) - craft.vPosition;
               
                // After the fish has turned past 100 degrees from where the back-swim began, it
                // may also stop early. This happens when it is within about 60 degrees of the
                // centre (dot > 0.5) and 80+randAngle to 100-randAngle degrees from the edge
                // rotation; with randAngle 7 that window is 87 to 93 degrees.
                if(isRotationOverCircle)
                {                   
                    if (Vector3.Dot(craft.vVelocity.normalized, middlePosition.normalized) > 0.5f && Quaternion.Angle(Border_rotation,transform.rotation)>80+randAngle &&
                            Quaternion.Angle(Border_rotation, transform.rotation) < 100-randAngle)
                    {
                        isBackSwim = false;
                        isRotationOverCircle = false;
                        SetForce(FishType[(int)type].fSpeedForce);
                        BackSwimDelayTime = Time.time;
                    }
                     else if (Vector3.Dot(craft.vVelocity.normalized, middlePosition.normalized) > 0.9f)
                    {
                        isBackSwim = false;
                        isRotationOverCircle = false;
                        SetForce(FishType[(int)type].fSpeedForce);
                        BackSwimDelayTime = Time.time;
                    }
                    else
                    {
                        craft.Fa = new Vector3(craft.Fa.x + rotateBack, craft.Fa.y, craft.Fa.z);
                    }
                   return true;
                }

                // Flags a turn past 100 degrees from the starting rotation; the wider exit test
                // applies from the next call on.
                if (Quaternion.Angle(Pre_rotation, transform.rotation) > 100)
                {
                    isRotationOverCircle = true;
                }
                if (Vector3.Dot(craft.vVelocity.normalized, middlePosition.normalized) > 0.9f)
                {
                    isBackSwim = false;
                    isRotationOverCircle = false;
                    SetForce(FishType[(int)type].fSpeedForce);
                    BackSwimDelayTime = Time.time;
                }
                else
                {
                    craft.Fa = new Vector3(craft.Fa.x + rotateBack, craft.Fa.y, craft.Fa.z);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts one back-swim at an edge: it uses up one count, slows the fish to force 50, and
        /// records the start and edge rotations for BackSwinCheck. randAngle is an integer from 0
        /// to 9, since the int overload excludes the upper bound.
        /// </summary>
        private void CheckBackSwimAngle(int _Angle)
        {
            randAngle = UnityEngine.Random.Range(0, 10);
            BackSwimCount--;
            isBackSwim = true;
            Pre_rotation = transform.rotation;
            SetForce(50);
            Border_rotation = Quaternion.Euler(0, 0, _Angle);

            Vector3 angle = new Vector3(0, 0, 0);
            // Maps each edge angle to a reference axis; any angle not listed leaves the zero
            // vector.
            switch(_Angle)
            {
                case 0:
                    angle = new Vector3(0, 1, 0);
                    break;
                case 90:
                    angle = new Vector3(1, 0, 0);
                    break;
                case 180:
                    angle = new Vector3(0, -1, 0);
                    break;
                case 270:
                    angle = new Vector3(-1, 0, 0);
                    break;
            }
          
            // The sign of `rotateBack` picks the turn direction. It is negative when the velocity
            // is more than 90 degrees from the reference axis, positive otherwise, and its
            // magnitude is kept.
            if (Vector3.Angle(angle,craft.vVelocity.normalized)>90)
            {
                rotateBack = -Math.Abs(rotateBack);
            }
            else
            {
                rotateBack = Math.Abs(rotateBack);
            }
            craft.Fa = new Vector3(craft.Fa.x + rotateBack, craft.Fa.y, craft.Fa.z);
        }


        /// <summary>
        /// Sets `isInView` only when the fish is strictly inside the ocean. The method never clears
        /// it, so once true it stays true until set elsewhere.
        /// </summary>
        public bool InViewEdgeCheck()
        {
            if (craft.vPosition.x > 0)
            {
                if (craft.vPosition.x < OceanKingGameData.conOceanWidth)
                {
                    if (craft.vPosition.y > 0)
                    {
                        if (craft.vPosition.y < OceanKingGameData.conOceanHeight)
                        {
                            isInView = true;
                        }
                    }
                }
            }

            return isInView;
        }

        /// <summary>
        /// Tests the ocean rectangle widened by a body length times SizeFactor on every side; with
        /// fLength 80 and the default factor, x must lie in (-80, width + 80).
        /// </summary>
        public bool FishInEdge(float SizeFactor = 1.0f)
        {
            if (craft.vPosition.x > -craft.fLength * SizeFactor)
            {
                if (craft.vPosition.x < OceanKingGameData.conOceanWidth + craft.fLength * SizeFactor)
                {
                    if (craft.vPosition.y > -craft.fLength * SizeFactor)
                    {
                        if (craft.vPosition.y < OceanKingGameData.conOceanHeight + craft.fLength * SizeFactor)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves a live fish into the being-caught state. Idle fish are skipped, and the killer's
        /// seat is recorded.
        /// </summary>
        public void GetedPhysics(int PlayerID)
        {
            if (state == enumFishState.enumFishIdle) return;

            PlayerSeatID = PlayerID;

            // Non-combine fish spin one way or the other with equal odds; combine fish keep their
            // current DieSteerForce.
            if (IsCombineFish() == false)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                    DieSteerForce = FishKind[(int)kind].DieSteer;
                else
                    DieSteerForce = -FishKind[(int)kind].DieSteer;
            }

            craft.SetAddForce(0);
            SetForce(0);

            state = enumFishState.enumFishGeting;

            // Group fish pause only 0.1 s before their death sequence; single fish use the time
            // set for their kind.
            if (groupType != enumFishIsGroup.enumFishSingle)
                DieStayTime = 0.1f;
            else
                DieStayTime = FishKind[(int)kind].DieStayTime;

            // Resets the tick counters and motion state so the death motion starts from its first
            // step.
            iTick = 0;
            tick = 0;
            MotionState = 0;
        }


        /// <summary>
        /// Brings the Fire Storm back if it was hidden, at its saved exit position, or at the
        /// top-right corner (width, height) when none was saved. The saved entry is removed once
        /// used.
        /// </summary>
        public void FireStormMove()
        {
            if (!gameObject.activeSelf)
            {               
                if (FishMaintainer.Instance.m_SpecialFishLeftPositionDict.ContainsKey(sid))
                {
                    craft.vPosition = FishMaintainer.Instance.m_SpecialFishLeftPositionDict[sid];
                    FishMaintainer.Instance.RemoveTempPositionData(sid);
                }
                else
                {
                    craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth, OceanKingGameData.conOceanHeight, 0);
                }

                gameObject.SetActive(true);
            }
              
            // Turns off the steering behaviour so only the tweens move the fish.
            m_SteerForOceanKing2D.isAction = false;

            // Flies to the world origin in 1.5 s and then shrinks to nothing. The parallel scale
            // pulse, 0.45 s up to 1.5 then 1.05 s back to 1, also lasts 1.5 s and ends as the move
            // ends.
            gameObject.transform.DOMove(Vector3.zero, 1.5f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                gameObject.transform.DOScale(0f, 0.5f).SetEase(Ease.OutQuad);

            });

            gameObject.transform.DOScale(1.5f, 0.45f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                gameObject.transform.DOScale(1f, 1.05f).SetEase(Ease.OutQuad);
            });
        }

        /// <summary>
        /// Same reveal as FireStormMove, but it also clears status effects and zeroes all forces
        /// before the scripted move.
        /// </summary>
        public void LuckyCatMove()
        {
            if (!gameObject.activeSelf)
            {
                if (FishMaintainer.Instance.m_SpecialFishLeftPositionDict.ContainsKey(sid))
                {
                    craft.vPosition = FishMaintainer.Instance.m_SpecialFishLeftPositionDict[sid];
                    FishMaintainer.Instance.RemoveTempPositionData(sid);
                }
                else
                {
                    craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth, OceanKingGameData.conOceanHeight, 0);
                }
                gameObject.SetActive(true);
            }

            RemoveFrozenState();
            RemoveParalysisState();
            m_SteerForOceanKing2D.isAction = false;
            craft.SetAddForce(0);
            SetForce(0);
            DieSteerForce = FishKind[(int)kind].DieSteer;

            // Once at the origin, the cat moves to the top sprite layer and its UI layer.
            gameObject.transform.DOMove(Vector3.zero, 0.75f).SetEase(Ease.OutCubic).OnComplete(() =>
                {
                    m_SpriteLayerHandler.SetSpriteSortLayerName("Feature_top");
                    m_LuckyCatCtrl.SetLuckyCatLayerToUI();
                });

            gameObject.transform.DOScale(2.0f, 0.2f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                gameObject.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutQuad);
            });

            // Faces 0 degrees for seats 2 and up and 180 degrees otherwise.
            float angle =  ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat >= 2 ? 0 : 180;         
            transform.DORotate( new Vector3(0,0,angle), 0.5f);

            // Disables the collider so shots pass through while the catch plays.
            state = enumFishState.enumFishCatching;
            SetAnimationState(EFishAnimaitonState.SWIM, true);
            EnableCollider(false);
        }

        /// <summary>
        /// Shares the reveal and force reset of LuckyCatMove, then spins while flying to the
        /// origin.
        /// </summary>
        public void ReadyToBlowUp()
        {
            if (!gameObject.activeSelf)
            {
                if (FishMaintainer.Instance.m_SpecialFishLeftPositionDict.ContainsKey(sid))
                {
                    craft.vPosition = FishMaintainer.Instance.m_SpecialFishLeftPositionDict[sid];
                    FishMaintainer.Instance.RemoveTempPositionData(sid);
                }
                else
                {
                    craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth, OceanKingGameData.conOceanHeight, 0);
                }
                gameObject.SetActive(true);
            }

            RemoveFrozenState();
            RemoveParalysisState();
            m_SteerForOceanKing2D.isAction = false;
            craft.SetAddForce(0);
            SetForce(0);
            DieSteerForce = FishKind[(int)kind].DieSteer;

            // Adds DieSteerForce times 2 degrees during the 1.5 s move and DieSteerForce more over
            // 2.5 s after it, three times the steer value in all. With a steer of 30 that is 60
            // then 30, 90 degrees.
            gameObject.transform.DOMove(Vector3.zero, 1.5f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                transform.DORotate(new Vector3(0, 0, DieSteerForce), 2.5f, RotateMode.LocalAxisAdd);
            });

            gameObject.transform.DOScale(2.0f, 0.45f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                gameObject.transform.DOScale(1.0f, 1.05f).SetEase(Ease.OutQuad);
            });

            transform.DORotate(new Vector3(0, 0, DieSteerForce*2.0f), 1.5f, RotateMode.LocalAxisAdd);

            state = enumFishState.enumFishCatching;
            SetAnimationState(EFishAnimaitonState.CATCH, true);
            m_SpriteLayerHandler.SetSpriteSortLayerName("Feature_top");
            EnableCollider(false);
        }

        /// <summary>
        /// The force and status reset shared by the scripted moves, without any change of state,
        /// animation or tween.
        /// </summary>
        public void CancelPhysicalState()
        {
            RemoveFrozenState();
            RemoveParalysisState();
            m_SteerForOceanKing2D.isAction = false;
            craft.SetAddForce(0);
            SetForce(0);
            DieSteerForce = FishKind[(int)kind].DieSteer;
        }

        public void SetSpriteSortLayerName(string layerName)
        {
            m_SpriteLayerHandler.SetSpriteSortLayerName(layerName);
        }

        public void SetSpriteSortLayerOrderBase(int order)
        {
            m_SpriteLayerHandler.SetSortOrderBase(order);
        }

        /// <summary>
        /// Locks the fish for a vortex capture lasting `duration`, with the tick counters reset for
        /// that run. Both the owning seat and the killing seat are set to the capturing player. The
        /// "fish_killed" layer and disabled collider keep it drawn apart and unhittable.
        /// </summary>
        public void CatchByVortexEffect(int m_iPlayerSit, float duration)
        {            
            RemoveFrozenState();
            RemoveParalysisState();
            state = enumFishState.enumFishLocked;
            SetForce(0);
            TotalTick = duration;
            tick = 0;
            iTick = 0;
            MotionState = 0;

            PlayerSeatID = m_iPlayerSit;
            KillPlayerSeatID = m_iPlayerSit;

            DieSteerForce = FishKind[(int)kind].DieSteer;
            lastHitPostion = Vector3.zero;

            m_SpriteLayerHandler.SetSpriteSortLayerName("fish_killed");
            EnableCollider(false);
        }

        /// <summary>
        /// The Flash special fish plays its own death animation; every other fish is frozen on its
        /// current frame by setting the animation speed to 0.
        /// </summary>
        public void CatchByFlash()
        {    
            RemoveFrozenState();
            RemoveParalysisState();
            state = enumFishState.enumFishCatched;
            SetForce(0);
            EnableCollider(false);
            if (SubType == enumFishSubType.SpecialFish_Flash)
            {
                DeadAnimation();
            }
            else
            {
                SetAnimationSpeed(0);
            }
        }

        //用于全员杀鱼，因网络同步顺序未知，必须特殊处理。
        //此方法用于待杀状态的立即执行，播放动画和死亡效果但不会给钱，
        //钱会由后续闪电的同步数据结算
        public void CatchByLightningStopMove()
        {
            // Leaves the collider, status effects and animation untouched, changing only the steer
            // value, the force and the state.
            DieSteerForce = FishKind[(int)kind].DieSteer;
            SetForce(0);
            state = enumFishState.enumFishCatching;           

        }
    }
}
