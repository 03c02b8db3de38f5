using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
    /// <summary>
    /// Registry and driver of the live fish of a table: spawns fish the server announces (by server id,
    /// in ocean coordinates), steps each live fish every frame, catches up fish that spawned late, and
    /// answers the weapons' and skills' queries (hit tests, targets, fish in range) and kill orders.
    /// </summary>
    public class FishMaintainer : MonoBehaviour
    {
        public static FishMaintainer Instance { get; private set; }

        /// <summary>Live fish objects, in spawn order.</summary>
        public List<GameObject> FishObjs = new List<GameObject>();
        /// <summary>Live fish by server id.</summary>
        public Dictionary<int, Fish2D> FishServerIDs = new Dictionary<int, Fish2D>();
        /// <summary>Server id of a feature fish -> its feature id.</summary>
        public Dictionary<int, string> FishIDtoFeatureFishID = new Dictionary<int, string>();
        /// <summary>Where fish that swam out (bomb crab, fire storm) left, by server id, so a skill can bring them back there.</summary>
        public Dictionary<int, Vector3> m_SpecialFishLeftPositionDict = new Dictionary<int, Vector3>();
        public List<int> m_ThunderTwoBonusChooseFishList = new List<int>();

        /// <summary>Fish still catching up after the script sync; InitFishScripDone is raised when it reaches 0.</summary>
        public int m_NeedSyncCount;
        public event Action InitFishScripDone;
        public event Action<Fish2D> OceanKingSpawnedEvent;
        public event Action<Fish2D> OceanKingDespawnedEvent;

        /// <summary>The fish prefab, used for fish types with no asset of their own.</summary>
        public GameObject _FishPrefab;
        public bool FinishedSetup;
        /// <summary>Pop points of the King Taco fish, named after their fish type.</summary>
        public Transform[] m_TacoPoints;

        /// <summary>Server frames per second: a sync lag of n frames is n / ServerFPS seconds.</summary>
        public float ServerFPS = 30f;
        /// <summary>Seconds of one catch-up step.</summary>
        public float SyncStep = 1f / 30f;

        float m_DialogShowChance;
        float m_DialogHitChance;
        bool m_IsVoiceDialogOn = true;
        readonly List<Fish2D> m_Fishes = new List<Fish2D>();
        readonly List<Fish2D> m_LateFishes = new List<Fish2D>();

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>Loads the fish prefab (Resources "Fish2D") over a frame and marks the setup finished.</summary>
        public void CorutineSetup()
        {
            StartCoroutine(Setup());
        }

        IEnumerator Setup()
        {
            if (_FishPrefab == null)
            {
                _FishPrefab = Resources.Load("Fish2D") as GameObject;
            }
            yield return null;
            FinishedSetup = true;
        }

        void Update()
        {
            // Late fish are caught up one frame after their spawn, when the fish script has set
            // m_NeedSyncCount (FishSystem.InitFishScript sets it after spawning the whole script).
            for (int i = 0; i < m_LateFishes.Count; i++)
            {
                CatchUp(m_LateFishes[i]);
            }
            m_LateFishes.Clear();

            float ti = Time.deltaTime;
            for (int i = m_Fishes.Count - 1; i >= 0; i--)
            {
                if (i < m_Fishes.Count && m_Fishes[i] != null)
                {
                    Fish2D fish = m_Fishes[i];
                    fish.vProcess(ti);
                    // The body swims in ocean coordinates: the fish shows at its world point, turned as it heads
                    // (a fish a skill is catching is flown by its tweens, a King Taco stays on its pop point).
                    if (fish.state != Fish2D.enumFishState.enumFishIdle && fish.state != Fish2D.enumFishState.enumFishCatching && !fish.IsKingTaco())
                    {
                        fish.transform.position = fish.craft.vShiftPosition;
                        fish.transform.rotation = Quaternion.Euler(0f, 0f, fish.craft.fConvertOrientation);
                    }
                }
            }
        }

        #region Spawn
        /// <summary>
        /// Spawns size fish of type in a row behind (x, y) along orientation o, with server ids id, id+1...;
        /// features[i] is the i-th fish's feature. A positive syncTime (server frames) is caught up at once.
        /// </summary>
        public void FishActive(Fish2D.enumFishType type, float x, float y, float o, int[] features, int groupType, int id, int size, bool teleport = false, float syncTime = 0f, int subType = 0, int minBet = 0)
        {
            int count = Mathf.Max(1, size);
            Vector3 back = Quaternion.AngleAxis(o, Vector3.forward) * Vector3.down;
            for (int i = 0; i < count; i++)
            {
                Vector3 pos = new Vector3(x, y, 0f) + back * (Fish2D.FishKind[(int)Fish2D.FishType[(int)type].kind].fLength * i);
                Spawn(type, pos, o, (Fish2D.enumFishSubType)subType, groupType, id + i, syncTime);
            }
        }

        /// <summary>OceanKing table: fish_num fish of type from server id fish_id on.</summary>
        public void FishActive(Fish2D.enumFishType type, float x, float y, float o, int[] features, int id, int size)
        {
            FishActive(type, x, y, o, features, 0, id, size);
        }

        /// <summary>A fish on a named path (the path only decides where it starts here).</summary>
        public void FishActive(Fish2D.enumFishType type, int x, int y, int o, int size, string path, int[] features, int id, float syncTime)
        {
            FishActive(type, x, y, o, features, 0, id, size, false, syncTime);
        }

        /// <summary>A formation: fish i at (x + xs[i], y + ys[i]), server ids from id on.</summary>
        public void FishArrayActive(Fish2D.enumFishType type, float x, float y, float o, float[] xs, float[] ys, int[] features, int id, int groupType)
        {
            for (int i = 0; i < xs.Length && i < ys.Length; i++)
            {
                Spawn(type, new Vector3(x + xs[i], y + ys[i], 0f), o, Fish2D.enumFishSubType.SpecialFish_None, groupType, id + i, 0f);
            }
        }

        /// <summary>
        /// An army: the formation named "&lt;army&gt;" in the fish formation config ("type", "x", "y"
        /// lists), placed at (x, y) turned by o, server ids from armyID on.
        /// </summary>
        public void FishArmyActive(string army, float x, float y, float o, float syncTime, int armyID, int[] features = null)
        {
            TextAsset asset = Resources.Load("fishArmy") as TextAsset;
            if (asset == null || string.IsNullOrEmpty(army))
            {
                Debug.LogError("FishArmyActive: no army " + army);
                return;
            }
            JSON config = new JSON();
            config.serialized = asset.text;
            JSON data = config.ToJSON(army);
            if (data == null)
            {
                Debug.LogError("FishArmyActive: no army " + army);
                return;
            }
            int[] types = data.ToArray<int>("type");
            float[] xs = data.ToArray<float>("x");
            float[] ys = data.ToArray<float>("y");
            Quaternion turn = Quaternion.AngleAxis(o, Vector3.forward);
            for (int i = 0; i < types.Length && i < xs.Length && i < ys.Length; i++)
            {
                Vector3 pos = new Vector3(x, y, 0f) + turn * new Vector3(xs[i], ys[i], 0f);
                Spawn((Fish2D.enumFishType)types[i], pos, o, Fish2D.enumFishSubType.SpecialFish_None, 1, armyID + i, syncTime);
            }
        }

        void Spawn(Fish2D.enumFishType type, Vector3 pos, float o, Fish2D.enumFishSubType subType, int groupType, int sid, float syncTime)
        {
            Action<GameObject> ready = go =>
            {
                Fish2D fish = go != null ? go.GetComponent<Fish2D>() : null;
                if (fish == null)
                {
                    Debug.LogError("FishMaintainer: no fish for " + type);
                    return;
                }
                fish.sid = sid;
                fish.syncTime = syncTime;
                fish.Init(type, pos, o, subType, groupType);
                if (syncTime > 0f)
                {
                    m_LateFishes.Add(fish);
                }
            };
            // The OceanKing table loads one generic prefab (CorutineSetup); the fish-hunter table
            // leaves it unset and spawns each type from its bundle through SourceManager.
            if (_FishPrefab != null)
            {
                ready(Instantiate(_FishPrefab, transform));
            }
            else
            {
                JallaNia.SourceManager.Instance.SpawnFish(type.ToString().Replace("enumType_", string.Empty), ready);
            }
        }

        /// <summary>Steps a late fish over the seconds it missed (syncTime server frames), then counts it off the sync.</summary>
        void CatchUp(Fish2D fish)
        {
            float seconds = fish != null ? fish.syncTime / ServerFPS : 0f;
            for (float t = 0f; t < seconds && fish.state != Fish2D.enumFishState.enumFishIdle; t += SyncStep)
            {
                fish.vProcess(Mathf.Min(SyncStep, seconds - t));
            }
            if (m_NeedSyncCount > 0 && --m_NeedSyncCount == 0)
            {
                InitFishSyncFinish();
            }
        }

        public void InitFishSyncFinish()
        {
            m_NeedSyncCount = 0;
            if (InitFishScripDone != null)
            {
                InitFishScripDone();
            }
        }

        public void OnFishSpawned(Fish2D fish)
        {
            if (!m_Fishes.Contains(fish))
            {
                m_Fishes.Add(fish);
                FishObjs.Add(fish.gameObject);
            }
            FishServerIDs[fish.sid] = fish;
            if (FishRules.IsOceanKing(fish.kind) && OceanKingSpawnedEvent != null)
            {
                OceanKingSpawnedEvent(fish);
            }
        }

        /// <summary>The fish left or died: no longer stepped, hit or targeted.</summary>
        public void OnFishDesSpawned(Fish2D fish)
        {
            m_Fishes.Remove(fish);
            FishObjs.Remove(fish.gameObject);
            if (FishRules.IsOceanKing(fish.kind) && OceanKingDespawnedEvent != null)
            {
                OceanKingDespawnedEvent(fish);
            }
        }

        public void RemoveFishServerID(Fish2D fish)
        {
            Fish2D known;
            if (FishServerIDs.TryGetValue(fish.sid, out known) && known == fish)
            {
                FishServerIDs.Remove(fish.sid);
            }
            FishIDtoFeatureFishID.Remove(fish.sid);
        }

        /// <summary>Ends every fish and forgets all ids (leaving a table).</summary>
        public void ResetFishData()
        {
            foreach (Fish2D fish in new List<Fish2D>(m_Fishes))
            {
                if (fish != null)
                {
                    fish.KillImmediately();
                }
            }
            m_Fishes.Clear();
            m_LateFishes.Clear();
            FishObjs.Clear();
            FishServerIDs.Clear();
            FishIDtoFeatureFishID.Clear();
            m_SpecialFishLeftPositionDict.Clear();
            m_ThunderTwoBonusChooseFishList.Clear();
            m_NeedSyncCount = 0;
        }
        #endregion

        #region Look-up
        public Fish2D GetFishBySID(int sid)
        {
            Fish2D fish;
            return FishServerIDs.TryGetValue(sid, out fish) && fish != null ? fish : null;
        }

        public GameObject GetFishObjectBySID(int sid)
        {
            Fish2D fish = GetFishBySID(sid);
            return fish != null ? fish.gameObject : null;
        }

        public GameObject GetFishByServerID(int sid)
        {
            return GetFishObjectBySID(sid);
        }

        public string GetFeatureIdBySID(int sid)
        {
            string id;
            return FishIDtoFeatureFishID.TryGetValue(sid, out id) ? id : string.Empty;
        }

        public Transform GetTacoPoint(Fish2D.enumFishType type)
        {
            if (m_TacoPoints != null)
            {
                foreach (Transform point in m_TacoPoints)
                {
                    if (point != null && point.name == type.ToString())
                    {
                        return point;
                    }
                }
            }
            return transform.Find(type.ToString());
        }

        public bool HaveKingAngler()
        {
            return m_Fishes.Exists(f => f != null && f.kind == Fish2D.enumFishKind.enumFishKingAnglerFish);
        }

        public void AddTempPositionData(Fish2D fish)
        {
            m_SpecialFishLeftPositionDict[fish.sid] = fish.craft.vPosition;
        }

        public void RemoveTempPositionData(int sid)
        {
            m_SpecialFishLeftPositionDict.Remove(sid);
        }
        #endregion

        #region Hits and targets
        /// <summary>The top-most attackable fish whose collider holds pos, or null.</summary>
        public Fish2D HitDetermine(Vector3 pos)
        {
            Fish2D hit = null;
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null && fish.IsAttackable() && fish.ColliderHandler != null && fish.ColliderHandler.GetAllCollider().Exists(c => c.InRange(pos))
                    && (hit == null || fish.GetRenderPiority() > hit.GetRenderPiority()))
                {
                    hit = fish;
                }
            }
            return hit;
        }

        /// <summary>Server ids of the attackable fish within range of pos.</summary>
        public List<int> GetHitFishsID(Vector3 pos, float range)
        {
            List<int> ids = new List<int>();
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null && fish.IsAttackable() && Distance2D(fish.GetLockPosition(), pos) <= range)
                {
                    ids.Add(fish.sid);
                }
            }
            return ids;
        }

        /// <summary>Up to max attackable fish within range of pos (highest odds first when sortByOdds, else nearest first).</summary>
        public List<int> GetRangeAttackableID(Vector3 pos, float range, int max, bool sortByOdds)
        {
            List<Fish2D> found = m_Fishes.FindAll(f => f != null && f.IsAttackable() && Distance2D(f.transform.position, pos) <= range);
            if (sortByOdds)
            {
                found.Sort((a, b) => b.odds.CompareTo(a.odds));
            }
            else
            {
                found.Sort((a, b) => Distance2D(a.transform.position, pos).CompareTo(Distance2D(b.transform.position, pos)));
            }
            List<int> ids = new List<int>();
            for (int i = 0; i < found.Count && ids.Count < max; i++)
            {
                ids.Add(found[i].sid);
            }
            return ids;
        }

        /// <summary>The attackable fish inside bounds (x and y only).</summary>
        public List<Fish2D> GetRangeAttackable(Bounds bounds)
        {
            return m_Fishes.FindAll(f => f != null && f.IsAttackable() && In2D(bounds, f.transform.position));
        }

        /// <summary>Server ids of the attackable fish in view, bosses, dragons and ocean kings left out.</summary>
        public List<int> CatchFishsExceptBigFish()
        {
            List<int> ids = new List<int>();
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null && fish.IsAttackable() && fish.IsVisible()
                    && !FishRules.IsBossFish(fish.kind) && !FishRules.IsDragonFish(fish.kind) && !FishRules.IsOceanKing(fish.kind))
                {
                    ids.Add(fish.sid);
                }
            }
            return ids;
        }

        /// <summary>The targetable fish with the highest odds, or null.</summary>
        public Fish2D GetTargetableOddsFish()
        {
            return Best(f => f.IsTargetable());
        }

        public Fish2D GetTargetableOddsFish(int seatID)
        {
            return Best(f => f.IsTargetable(seatID));
        }

        /// <summary>The highest-odds fish seat can target inside bounds, skipping those in except.</summary>
        public Fish2D GetTargetableOddsFish(Bounds bounds, List<Fish2D> except, int seatID)
        {
            return Best(f => f.IsTargetable(seatID) && In2D(bounds, f.transform.position) && (except == null || !except.Contains(f)));
        }

        /// <summary>Whether seat can still aim at fish.</summary>
        public bool CheckFishBound(Fish2D fish, int seatID)
        {
            return fish != null && m_Fishes.Contains(fish) && fish.IsTargetable(seatID);
        }

        Fish2D Best(Predicate<Fish2D> match)
        {
            Fish2D best = null;
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null && match(fish) && (best == null || fish.odds > best.odds))
                {
                    best = fish;
                }
            }
            return best;
        }

        static float Distance2D(Vector3 a, Vector3 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y).magnitude;
        }

        static bool In2D(Bounds bounds, Vector3 p)
        {
            return p.x >= bounds.min.x && p.x <= bounds.max.x && p.y >= bounds.min.y && p.y <= bounds.max.y;
        }
        #endregion

        #region Kills
        /// <summary>Marks who killed the fish; returns it, or null when it is gone.</summary>
        public Fish2D SetFishKillPlayerByServerID(int sid, int seat)
        {
            Fish2D fish = GetFishBySID(sid);
            if (fish != null)
            {
                fish.KillPlayerSeatID = seat;
            }
            return fish;
        }

        /// <summary>OceanKing table: a bullet of seat (index) hit the fish.</summary>
        public void FishHitByServerID(int sid, int seat)
        {
            Fish2D fish = GetFishBySID(sid);
            if (fish != null)
            {
                fish.Hit(seat);
            }
        }

        /// <summary>The server's catch list for a shot of seat: each fish dies and stays its award time.</summary>
        public void KillFishes(int seat, int bet, List<ValriZo.DieFishData> dieFishes)
        {
            foreach (ValriZo.DieFishData data in dieFishes)
            {
                Fish2D fish = GetFishBySID(data.Sid);
                if (fish != null)
                {
                    fish.FishWin = (int)data.Wins;
                    fish.Kill(seat, true, data.ShowAwardsTime, 0f, data.WinType);
                }
            }
        }

        /// <summary>OceanKing table: one fish caught by seat.</summary>
        public void FishKilledByServerID(int seat, int bet, OceanKing.DieFishData data, OceanKing.OceanKing_FeatureKind kind, string dieGroup = null)
        {
            Fish2D fish = GetFishBySID(data.Sid);
            if (fish == null)
            {
                return;
            }
            fish.FishWin = data.Wins;
            fish.nBet = bet;
            fish.Kill(seat, true, GetFishStayTime((int)fish.kind, kind != OceanKing.OceanKing_FeatureKind.NON, FishRules.IsWinningsFish(fish.kind), data.Odds));
        }

        public void FishKilledByServerIDs(int seat, int bet, OceanKing.DieFishData[] fishes, OceanKing.OceanKing_FeatureKind kind, string dieGroup = null)
        {
            if (fishes == null)
            {
                return;
            }
            foreach (OceanKing.DieFishData data in fishes)
            {
                FishKilledByServerID(seat, bet, data, kind, dieGroup);
            }
        }

        /// <summary>
        /// Seconds a caught fish stays before its award flies: its kind's stay time, one more for fish
        /// with a winnings award or 100+ odds, half a second more when caught by a feature.
        /// </summary>
        public float GetFishStayTime(int kind, bool isFeature, bool isWinnings, int odds)
        {
            float stay = Fish2D.FishKind[kind].DieStayTime;
            if (isWinnings || odds >= 100)
            {
                stay += 1f;
            }
            return isFeature ? stay + 0.5f : stay;
        }

        /// <summary>
        /// Stay time of a fish caught by a skill; flyDelay is the wait before its score flies, longer
        /// while a dragon, boss or double fish dies in the same blow.
        /// </summary>
        public float GetFeatureFishStayTime(int kind, bool isFeature, bool isWinnings, int odds, out float flyDelay, bool hasDragon, bool hasBoss, bool hasDouble)
        {
            float stay = GetFishStayTime(kind, isFeature, isWinnings, odds);
            flyDelay = hasDragon || hasBoss ? GetAdditionalStayTime() : (hasDouble ? 1f : 0f);
            return stay + flyDelay;
        }

        /// <summary>Extra wait while a big award is on screen: the longest stay of a dying boss or dragon.</summary>
        public float GetAdditionalStayTime()
        {
            float extra = 0f;
            foreach (Fish2D fish in FishServerIDs.Values)
            {
                if (fish != null && fish.isKilled && (FishRules.IsBossFish(fish.kind) || FishRules.IsDragonFish(fish.kind)))
                {
                    extra = Mathf.Max(extra, Fish2D.FishKind[(int)fish.kind].DieStayTime);
                }
            }
            return extra;
        }
        #endregion

        #region Looks and leaving
        /// <summary>While a turret skill runs, the fish it can't hit are drawn see-through.</summary>
        public void TransparentSpecialFish(bool isOn)
        {
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null)
                {
                    fish.Transparent(isOn && FishRules.IsSpecialHide(fish));
                }
            }
        }

        public void TransparentFireStormFish(bool isOn)
        {
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null)
                {
                    fish.Transparent(isOn && FishRules.IsFireStormHide(fish));
                }
            }
        }

        /// <summary>While one fish of type performs (sid), the other fish of that type are see-through.</summary>
        public void TransparentAssignationFish(Fish2D.enumFishType type, bool isOn, int sid)
        {
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null && fish.type == type && fish.sid != sid)
                {
                    fish.Transparent(isOn);
                }
            }
        }

        /// <summary>Every fish swims off (scene change).</summary>
        public void FishesLeave()
        {
            foreach (Fish2D fish in m_Fishes)
            {
                if (fish != null)
                {
                    fish.isSpecialLeave = true;
                }
            }
        }

        /// <summary>A fish army comes in: the fish already here make way.</summary>
        public void OnFishArmyEnter()
        {
            FishesLeave();
        }

        /// <summary>The ocean kings on screen leave; ends when they are gone.</summary>
        public IEnumerator ForceLeaveOceanKing()
        {
            List<Fish2D> kings = m_Fishes.FindAll(f => f != null && FishRules.IsKingTaco(f.kind));
            foreach (Fish2D king in kings)
            {
                king.KingTacoLeave();
            }
            while (kings.Exists(k => k != null && m_Fishes.Contains(k)))
            {
                yield return null;
            }
        }

        public void ForceLeaveOceanKingImmediately()
        {
            foreach (Fish2D king in m_Fishes.FindAll(f => f != null && FishRules.IsKingTaco(f.kind)))
            {
                king.KingTacoLeaveImmediately();
            }
        }

        /// <summary>Chances that a fish shows a speech bubble, and shows one when hit.</summary>
        public void SetDialogSetting(float showChance, float hitChance)
        {
            m_DialogShowChance = showChance;
            m_DialogHitChance = hitChance;
        }

        public void SwitchVoiceDialog(bool isPlaySound)
        {
            m_IsVoiceDialogOn = isPlaySound;
        }
        #endregion
    }
}
