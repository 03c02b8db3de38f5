/*
 * Handles the server messages for the second thunder skill, and sends range-hit fish lists back
 * through the same skill system. Two handlers are registered with the skill system under message
 * keys: one handles the result of using the skill, and the other handles fish paralysis. A use
 * result either shows a refusal message to the local player, or updates bullets, gems and the icon
 * and then adds the skill. The skill's setup callback loads a weapon effect, attaches it to the
 * player's gun and starts the skill.
 */
using UnitySteer2D.Behaviors;
using System.Collections.Generic;
using System;
using ValriZo;

namespace JallaNia
{
    public class SkillThunderTwoObject
    {
        private GameClient m_GameClient;
        private SkillSystem m_SkillSystem;

        public SkillThunderTwoObject(SkillSystem SkillSys, GameClient Client)
        {
            m_GameClient = Client;
            m_SkillSystem = SkillSys;
            // Registration runs after both fields are set, because the registered handlers read
            // them when messages arrive.
            SetRegister();
        }

        private void SetRegister()
        {
            m_SkillSystem.Register("sk_thunder2", OnInfoReceive);
            m_SkillSystem.Register("sk_thunder2_paralysis", OnReceiveFishParalysis);
        }

        public void OnInfoReceive(JSON JsonData)
        {
            if(JsonData == null)
            {
                UnityEngine.Debug.LogError("[Skill][Boardcast : OnThunderTwoReceive] Data is NULL.");
                return;
            }
            var data = JsonData;
            var time = data.ToFloat("time");
            var seat = data.ToInt("seat");
            var gem = data.ToInt("gem");
            var status = data.ToInt("status");
            var multiple = data.ToInt("multiple");
            // A nonzero status means the use was refused. Codes 1 to 3 pick a message for the
            // seat's own player, and any other nonzero code shows nothing. Every nonzero case
            // returns before any state changes.
            if (status != 0)
            {
                if (seat == m_GameClient.getGameSystem().getMainPlayerSeat())
                {
                    switch (status)
                    {
                        case 1:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_GEM_NOT_ENOUGH", ESystemMsgType.NormaldMsg);
                            break;
                        case 2:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_VIP_NOTREACHED", ESystemMsgType.NormaldMsg);
                            break;
                        case 3:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_REJECT", ESystemMsgType.NormaldMsg);
                            break;
                    }
                }
                return;
            }
            // 設置閃電二號子彈數量
            WeaponManager.Instance.m_iThunderTwoBulletSum = multiple;
            // The gem display is updated for whichever seat used the skill, not only the local
            // player.
            PlayerUIManager.Instance.SetUIPlayerGem(seat, gem, false);
            if (seat == m_GameClient.getGameSystem().getMainPlayerSeat())
            {
                // Only the local player's icon is refreshed, checked against the gem count the
                // server reported.
                SkillIcon _Icon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.ThunderTwo);
                SkillIconData _Data = ValriZo.GameClient.Instance.getSkillSystem().CheckSkillIconUsing(_Icon.IconIndex, gem);
                _Icon.SetUpData(_Data);
            }   

            // This is declared outside the callbacks so the nested load callback can assign it.
            UnityEngine.GameObject _tempEffect = null;

            // The callback receives the skill model, which is cast to SkillThunderTwo below. Once
            // the effect is set, the model is told to use the skill and show its sign.
            m_SkillSystem.AddSkill(ESkillType.ThunderTwo,seat, time, 1,
            (model) =>{
                SourceManager.Instance.Load("games", "ThunderTwo_WeaponEffect", 
                (_ThunderEffect) =>
                    {
                        UnityEngine.GameObject _gun = WeaponManager.Instance.GetPlayerCurrentGun(seat);
                        string _name = _gun.name;
                        // If the current gun's name contains Gun00, the effect is parented to the
                        // seat's default gun instead.
                        if (_name.Contains("Gun00"))
                        {
                            _gun = WeaponManager.Instance.GetPlayerDefaultGun(seat);
                        }             
                        if (_ThunderEffect != null)
                        {
                            _tempEffect = UnityEngine.GameObject.Instantiate(_ThunderEffect);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("Error! Thunder_WeaponEffect is null");
                            // With no effect prefab, the skill model is never given an effect or
                            // started.
                            return;
                        }
                        _tempEffect.transform.parent = _gun.transform;
                        _tempEffect.transform.localPosition = UnityEngine.Vector3.zero;
                        _tempEffect.transform.localRotation = UnityEngine.Quaternion.Euler(0, 0, 0);

                        // 設定特效的PlayerSeat
                        SkillThunderLine _ThunderLine = _tempEffect.GetComponentInChildren<SkillThunderLine>();
                        // The line effect is given the seat of the player who used the skill.
                        _ThunderLine.m_playerSeat = seat;

                        (model as SkillThunderTwo).SetEffect(_tempEffect);
                        (model as SkillThunderTwo).UseSkill();
                        (model as SkillThunderTwo).ShowSign(1, true);
                    });
            });
        }

        public void OnReceiveFishParalysis(JSON data)
        {
            // The same paralysis duration applies to every listed fish.
            var time = data.ToFloat("paralysis_time");
            var fishIds = data.ToArray<int>("fishes");
            for (int i = 0; i < fishIds.Length; i++)
            {
                var _targetFish = FishMaintainer.Instance.GetFishBySID(fishIds[i]);
                if (_targetFish == null)
                {
                    UnityEngine.Debug.LogError("_targetFish = null Id = " + fishIds[i]);
                    // An unknown fish ID is logged and skipped, and the remaining fish are still
                    // paralysed.
                    continue;
                }
                _targetFish.SetParalysisState(time);
            }
        }

        public void SendBonusRangeFishes(List<int> FishIDList)
        {   
            JSON HitFishJson = new JSON();
            // The list goes under the "fish" key of an "sk_bomb_range" message, even though this
            // class registers only thunder message names.
            HitFishJson["fish"] = FishIDList;
            m_SkillSystem.Send("sk_bomb_range", HitFishJson);
        }
    }
}
