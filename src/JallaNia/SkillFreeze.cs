/*
 * Shows the freeze skill for one seat. UseSkill picks the banner sprite for the current language,
 * reports the activation to the server when the seat is the local player and plays the freeze
 * sound. FrozenFish freezes each listed fish for m_LimitTime and scatters ice-flower effects over
 * it, with the number of effects based on the fish's size. For the local player, FrozenFish ends
 * with UseCD, which sends the unuse message. SkillFreezeObject calls UseSkill, ShowSign and
 * FrozenFish in that order.
 */
using UnityEngine;
using DG.Tweening;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillFreeze : SkillModel
    {
        [SerializeField] private SpriteRenderer FreezeImgSprite;
        /// <summary>
        /// Must hold at least four sprites: index 0 for CHT, 1 for CHS, 3 for JP and 2 for any
        /// other language.
        /// </summary>
        [SerializeField] private Sprite[] FreezeLangSprite;
        public override void UseSkill()
        {
            // Change freeze picture by different language
            switch (LanguageManager.Instance.GetLanguage())
            {
                case "CHT" :                                            //Traditional Chinese
                    FreezeImgSprite.sprite = FreezeLangSprite[0];
                    break;   
                case "CHS" :                                            //Simple Chinese
                    FreezeImgSprite.sprite = FreezeLangSprite[1];
                    break;
                case "JP" :                                             //Japanese
                    FreezeImgSprite.sprite = FreezeLangSprite[3];
                    break;
                default :                                               //English
                    FreezeImgSprite.sprite = FreezeLangSprite[2];
                    break;
            }

            // send data to server
            if (m_IsPlayerSelf) m_SkillSystem.SendUsingOnMe(SkillType, m_LimitTime);
            
            base.UseSkill();

            if ((AudioManager.Instance != null))
                AudioManager.Instance.PlayOneShot("skillfreeze", 1.0f);
        }

        public override void UnuseSkill()
        {
            base.UnuseSkill();
        }

        /// <summary>
        /// Reports to the server that the local player's freeze is no longer in use; FrozenFish
        /// calls it only for the local player.
        /// </summary>
        public void UseCD()
        {
            m_SkillSystem.SendUnuseOnMe(SkillType);
        }

        /// <summary>
        /// Reads the freeze time from m_LimitTime when called. A null fish array or a missing
        /// FishMaintainer returns early, so no unuse message is sent in those cases.
        /// </summary>
        public void FrozenFish(int[] _Fishes)
        {
            float _Time = m_LimitTime;
            if (_Fishes == null)
            {
                Debug.LogError("OnReceiveFrozenFish _Fishes is null");
                return;
            }
            FishMaintainer _FishSys = FishMaintainer.Instance;
            if (_FishSys == null)
            {
                Debug.LogError("SkillFreeze On FrozenFish FishMaintainer is null!");
                return;
            }
            // Spawns one IceFlowerEffect only to measure its area at half scale and then despawns
            // it. If the spawn fails, the fish are still frozen but get no ice effects, and the
            // reference area stays 1.
            SourceManager.Instance.SpawnEffect("IceFlowerEffect", (_IceFX) => 
            {
                bool _HaveIceFX = false;
                float _FreezeFishActualSize = 1;
                if (_IceFX != null)
                {
                    _HaveIceFX = true;
                    SpriteRenderer ice = _IceFX.GetComponentInChildren<SpriteRenderer>();
                    _IceFX.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
                    Bounds b = ice.bounds;
                    // A zero or negative measured area falls back to 1, which keeps the later
                    // division valid.
                    _FreezeFishActualSize = b.size.x * b.size.y;
                    if (_FreezeFishActualSize <= 0)
                        _FreezeFishActualSize = 1;
                }
                SourceManager.Instance.EffectDespawn(_IceFX);
                for (int i = 0 ; i < _Fishes.Length ; i ++)
                {
                    GameObject _Target = _FishSys.GetFishObjectBySID(_Fishes[i]);
                    // Sids with no fish object are skipped silently; inactive fish are skipped
                    // with a warning and are not frozen.
                    if (_Target == null)
                    {
                        continue;
                    }
                    else if(_Target.activeInHierarchy == false)
                    {
                        Debug.LogWarning("FrozenFish Fish ID :" + _Fishes[i] + " is not active in client");
                        continue;
                    }
                    Fish2D _Fish2D = _Target.GetComponentInChildren<Fish2D>();
                    if (_Fish2D != null)
                    {
                        _Fish2D.SetFrozenState(_Time);
                    }
                    if (_HaveIceFX)
                    {
                        SpriteLayerHandler fish = _Target.GetComponentInChildren<SpriteLayerHandler>();
                        if (fish == null)
                            continue;
                        Bounds FishBoundSize = fish.GetBounds();
                        // Effect count is the fish area divided by the reference area, clamped to
                        // 1 to 6, with the loop rounding up: a ratio of 2.5 gives 3 effects, 0.4
                        // gives 1, and 10 gives 6.
                        var FishRatio = FishBoundSize.size.x * FishBoundSize.size.y / _FreezeFishActualSize;
                        FishRatio = Mathf.Clamp(FishRatio,1.0f,6.0f);
                        Vector3 randomExtents = FishBoundSize.extents;
                        for (int i2 = 0 ; i2 < FishRatio ; i2 ++)
                        {
                            Vector3 randomPoint = Vector3.zero;
                            randomPoint.x = Random.Range(-randomExtents.x, randomExtents.x);
                            randomPoint.y = Random.Range(-randomExtents.y, randomExtents.y);
                            
                            // A random offset within the fish's bound extents is turned into a
                            // world position through the fish's transform, so the flowers land on
                            // and around the fish.
                            randomPoint = _Target.transform.TransformPoint(randomPoint);
                            var _RandomFishRenderScale = Random.Range(0.3f, 0.6f);
                            Vector3 _RandomScale = new Vector3(_RandomFishRenderScale, _RandomFishRenderScale, 1);
                            Quaternion _RandomRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
                            float _RandomSpawnDelayTime = Random.Range(0, 0.3f);
                            // Each flower is spawned with a random delay of up to 0.3 s by a
                            // coroutine running on the fish.
                            _Fish2D.StartCoroutine(SourceManager.Instance.EffectDelaySpawn("IceFlowerEffect", randomPoint, _RandomRotation, _RandomScale, _RandomSpawnDelayTime));
                        }
                    }
                }
            });
            // The unuse message is sent after the effect spawn has been requested, and only for
            // the local player.
            if(m_IsPlayerSelf)
                UseCD();
        }
   }
}
