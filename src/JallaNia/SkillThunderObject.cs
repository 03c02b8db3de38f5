/*
 * Handles the two thunder skill messages from the skill system: the constructor routes sk_thunder
 * to OnInfoReceive and sk_thunder_paralysis to OnReceiveFishParalysis. On success, OnInfoReceive
 * updates gems and the skill icon and adds the skill. Once the beam prefab loads, it spawns the
 * beam on the seat's gun and starts SkillThunder with it. On failure it shows a message to the
 * local player only. OnReceiveFishParalysis applies one paralysis duration to each listed fish id.
 */
using UnityEngine;
using ValriZo;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillThunderObject
    {
        private GameClient m_GameClient;
        private SkillSystem m_SkillSystem;

        public SkillThunderObject(SkillSystem SkillSys, GameClient Client)
        {
            m_GameClient = Client;
            m_SkillSystem = SkillSys;
            SetRegister();
        }

        private void SetRegister()
        {
            m_SkillSystem.Register("sk_thunder", OnInfoReceive);

            m_SkillSystem.Register("sk_thunder_paralysis", OnReceiveFishParalysis);
        }

        public void OnInfoReceive(JSON JsonData)
        {//接收Thunder資訊
            if (JsonData == null)
            {
                Debug.LogError("[Skill][Boardcast : OnThunderReceive] Data is NULL.");
                return;
            }

            JSON _json = JsonData;
            float _time = _json.ToFloat("time");
            int _Sid = _json.ToInt("seat");
            int _Gem = _json.ToInt("gem");
            int _Status = _json.ToInt("status");
            int multiple = _json.ToInt("multiple");

            // A failed status ends handling without starting the skill. Only the local player sees
            // a message, and statuses other than the three listed show nothing.
            if (_Status != (int)FSStatus.Success)
            {
                if (_Sid == m_GameClient.getGameSystem().getMainPlayerSeat())
                {
                    switch (_Status)
                    {
                        case (int)FSStatus.LackGem:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_GEM_NOT_ENOUGH");
                            break;

                        case (int)FSStatus.LackVIP:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_VIP_NOTREACHED");
                            break;
                        case (int)FSStatus.KingRefuse:
                            SystemMsgManager.Instance.UpdateSystemMsg("SYS_SKILL_REJECT");
                            break;
                    }
                }
                return;
            }
            // The multiple is stored on the weapon manager whichever seat used the skill.
            WeaponManager.Instance.m_thunderbulletsum = multiple;
            PlayerUIManager.Instance.SetUIPlayerGem(_Sid, _Gem);
            if (_Sid == m_GameClient.getGameSystem().getMainPlayerSeat())
            {
                // The local player's skill icon is refreshed from the new gem count.
                SkillIcon _SkillIcon = DropItemManager.Instance.m_SkillUIManager.GetSkillIcon(ESkillType.Thunder);
                SkillIconData _data = GameClient.Instance.getSkillSystem().CheckSkillIconUsing(_SkillIcon.IconIndex,_Gem);
                _SkillIcon.SetUpData(_data);
            }
            GameObject _tempEffect = null;
            // The beam prefab loads inside the AddSkill callback, so SetEffect and UseSkill run
            // only after both steps complete.
            m_SkillSystem.AddSkill(ESkillType.Thunder, _Sid, _time, 1, (Skill) =>
            {
                SourceManager.Instance.Load("games", "Thunder_WeaponEffect", (_ThunderEffect) =>
                {
                    GameObject _target;
                    _target = WeaponManager.Instance.GetPlayerCurrentGun(_Sid);
                    string _name = _target.name;
                    //如果是綁了鈔票的砲台，改抓預設砲台
                    if (_name.Contains("Gun00"))
                    {
                        _target = WeaponManager.Instance.GetPlayerDefaultGun(_Sid);
                    }

                    if (_ThunderEffect != null)
                    {
                        _tempEffect = GameObject.Instantiate(_ThunderEffect);
                    }
                    else
                    {
                        Debug.LogError("Error! Thunder_WeaponEffect is null");
                    }

                    _tempEffect.transform.parent = _target.transform;
                    _tempEffect.transform.localPosition = Vector3.zero;
                    _tempEffect.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    SkillThunderLine _effect = _tempEffect.GetComponentInChildren<SkillThunderLine>();
                    // The seat is set before the new beam's Start runs, because Start uses it to
                    // choose its lock source.
                    _effect.m_playerSeat = _Sid;
                    SkillThunder _thnuderSkill = Skill as SkillThunder;
                    // SetEffect has to come before UseSkill, which reads the effect.
                    _thnuderSkill.SetEffect(_tempEffect);
                    _thnuderSkill.UseSkill();
                    _thnuderSkill.ShowSign(1, true);
                });
            });
        }

        public void OnReceiveFishParalysis(JSON data)
        {
            float time = data.ToFloat("paralysis_time");

            int[] fishes = data.ToArray<int>("fishes");

            // Unknown fish ids are logged and skipped; the remaining fish are still paralyzed.
            for (int i = 0; i < fishes.Length; ++i)
            {
                Fish2D _targetFish = FishMaintainer.Instance.GetFishBySID(fishes[i]);

                if (_targetFish == null)
                {
                    Debug.LogError("_targetFish = null Id = " + fishes[i]);
                    continue;
                }

                _targetFish.SetParalysisState(time);
            }
        }
    }

}
