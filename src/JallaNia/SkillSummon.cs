/*
 * Plays the summon skill on one seat and spawns its fish. SetCreateFishData must come first,
 * because UseSkill reads the seat and spawn point it stores. UseSkill then starts a 10-second
 * limit, picks the sign sprite by language and moves the effect from the seat's weapon to the
 * spawn point. OnSummonFish schedules FishCreate, which places every fish at the spawn point
 * facing the centre of the ocean. The skill ends through UnuseSkill only once two flags are set:
 * the animation end reported by SkillSummonAniEvent, and the end of fish creation, which a fire
 * dragon delays until its dragon ball has shrunk.
 */
using ValriZo;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;
using UnityEngine;

namespace JallaNia
{
    public class SkillSummon : SkillModel
    {
        [Header("Summon Object")]
        [SerializeField] private SpriteRenderer m_SignSprite;
        /// <summary>
        /// Indexed 0 to 3 by the language switch in UseSkill.
        /// </summary>
        [SerializeField] private Sprite[] m_MultLangSignSprite;
        [SerializeField] private Transform m_SummonEffectRoot;
        [SerializeField] private GameObject m_SummonEffect;
        [SerializeField] private GameObject m_DragonBallPrefab;
        /// <summary>
        /// Replaced by the list passed to SetCreateFishData.
        /// </summary>
        [SerializeField] private List<CreateFishData> m_FishList;

        private Animator m_Animator;
        private Renderer[] m_Renderer;
        private GameObject m_DragonBallObj;
        /// <summary>
        /// Both must be true before OnEnd calls UnuseSkill, and UseSkill clears them.
        /// </summary>
        private bool m_bIsAnimationEnd = false;
        private bool m_bIsCreateFishEnd = false;
        private int m_iSeatID;
        /// <summary>
        /// Spawn point in Unity space; FishCreate converts it to Cocos coordinates.
        /// </summary>
        private float m_iPosX;
        private float m_iPosY;
        private float m_fMagicMoveTime = 0.5f;
        public SkillSummon() { }

        public void SetCreateFishData(List<CreateFishData> FishesList,float _x,float _y,int _seat)
        {
            m_iPosX = _x;
            m_iPosY = _y;
            m_iSeatID = _seat;
            m_FishList = FishesList;
        }

        public override void UseSkill()
        {
            m_LimitTime = 10.0f;
            m_bIsAnimationEnd = false;
            m_bIsCreateFishEnd = false;

            // CHT uses sprite 0, CHS uses 1, JP uses 3, and any other language uses 2.
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT":
                    m_SignSprite.sprite = m_MultLangSignSprite[0];
                    break;
                case "CHS":
                    m_SignSprite.sprite = m_MultLangSignSprite[1];
                    break;
                case "JP":
                    m_SignSprite.sprite = m_MultLangSignSprite[3];
                    break;
                default:
                    m_SignSprite.sprite = m_MultLangSignSprite[2];
                    break;
            }

            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);
            }

            base.UseSkill();

            m_SummonEffectRoot.position = MainGameHandler.Instance.GetWeaponPos(m_iSeatID);
            AudioManager.Instance.PlaySound("skill_Summon");

            // The effect becomes visible only when the move ends, 0.5 seconds after it starts; the
            // sign appears after one second.
            m_SummonEffectRoot.DOMove(new Vector3(m_iPosX, m_iPosY, 0f), m_fMagicMoveTime).OnComplete(()=>
            {
                m_SummonEffect.SetActive(true);
            });

            DOVirtual.DelayedCall(1.0f, ()=> 
            {
                ShowSign(1);
            });

            if (AudioManager.Instance != null)
				AudioManager.Instance.PlayOneShot("skill_callfish", 1.0f);
        }

        /// <summary>
        /// Either signal may come first; only the animation event passes true, while fish creation
        /// sets its own flag before calling.
        /// </summary>
        public void OnEnd(bool _isAnimEnd = false)
        {
            if (_isAnimEnd)
            {
                m_bIsAnimationEnd = true;
            }
            
            if (m_bIsAnimationEnd && m_bIsCreateFishEnd)
            {   
                UnuseSkill();
            }
        }

        public void OnSummonFish(float _time)
        {
            // A group made of a single fire dragon waits 0.5 seconds instead of the given delay.
            if (m_FishList.Count == 1 && m_FishList[0].Types == (int)Fish2D.enumFishType.FISH_10_FIRE_DRAGON)
            {
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    FishCreate();
                });
            }
            else
            {
                DOVirtual.DelayedCall(_time, () =>
                {
                    FishCreate();
                });
            }
    

            // SendUnuseOnMe is sent right after scheduling, before any fish exists.
            if (m_IsPlayerSelf)
            {
                m_SkillSystem.SendUnuseOnMe(SkillType);
            }
        }

        private void FishCreate()
        {
            Vector3 FishPos = Fish2D.unity2Cocos(new Vector3(m_iPosX, m_iPosY, 0f));
            // This is the direction from the spawn point to the ocean centre, and subtracting 90
            // degrees turns the atan2 angle into the heading. A spawn straight below the centre
            // gives an atan2 of 90 degrees and an angle of 0.
            Vector3 _direction = new Vector3(OceanKingGameData.conOceanWidth / 2f - FishPos.x, OceanKingGameData.conOceanHeight / 2f - FishPos.y, 0f);
            float _Angle = FishRigidBody2D.RadiansToDegrees(Mathf.Atan2(_direction.y, _direction.x)) - 90f;

            for (int i = 0; i < m_FishList.Count; i++)
            {
                CreateFishData _data = m_FishList[i];
                // Every fish in the group shares the same position and angle.
                _data.CocosPosX = FishPos.x;
                _data.CocosPosY = FishPos.y;
                _data.Angle = _Angle;
                FishActive(_data);
            }

            // Without a fire dragon the creation is done once every fish in the list is active;
            // a fire dragon reports its own end after its entrance.
            if (!m_FishList.Exists(f => f.Types == (int)Fish2D.enumFishType.FISH_10_FIRE_DRAGON))
            {
                m_bIsCreateFishEnd = true;
                OnEnd();
            }
        }

        private void FishActive(CreateFishData FishData)
        {
            if (FishData.Types == (int)Fish2D.enumFishType.FISH_10_FIRE_DRAGON)
            {
                StartCoroutine(SummonFireDragon(FishData));
            }
            else
            {
                FishMaintainer.Instance.FishActive((Fish2D.enumFishType)FishData.Types, FishData.CocosPosX, FishData.CocosPosY, FishData.Angle, null, 0, FishData.ID, FishData.FishAmount,true);
            }

        }

        private IEnumerator SummonFireDragon(CreateFishData _fishData)
        {
            m_DragonBallObj = Instantiate(m_DragonBallPrefab, new Vector3(m_iPosX, m_iPosY, 0f), m_DragonBallPrefab.transform.rotation, this.gameObject.transform);
            // For main player seats 2 and above, the ball is turned 180 degrees about z.
            if (m_GameSystem.getMainPlayerSeat() > 1)
            {
                m_DragonBallObj.transform.localRotation = new Quaternion(0, 0, 1, 0);
            }
            // The dragon becomes active one second after the ball appears, the ball starts
            // shrinking three seconds later, and creation ends when the one-second shrink
            // completes.
            yield return new WaitForSeconds(1f);
            FishMaintainer.Instance.FishActive((Fish2D.enumFishType)_fishData.Types, _fishData.CocosPosX, _fishData.CocosPosY, _fishData.Angle, null, 0, _fishData.ID, _fishData.FishAmount,true);
            yield return new WaitForSeconds(3f);
            m_DragonBallObj.transform.DOScale(0.0f, 1.0f).OnComplete(() => 
            {
                Destroy(m_DragonBallObj);
                m_bIsCreateFishEnd = true;
                OnEnd();
            });
        }
    }
}
