/*
 * Plays the flash skill for one seat. UseSkill stores the server's kill list, derives a per-odds
 * bet and shows the declared board; the board's callback starts the ShowLightning coroutine.
 * ShowLightning kills the flash fish, then waits until the explosion animation calls
 * OnExplosionEnd or OnExplosionShowThunder. For each listed fish it then spawns a ball and a
 * thunder line, reports an award through SendShowFishAward and kills the fish; fish missing on
 * this client only drop coins. It ends with the closing sounds and UnuseSkill.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using ValriZo;
using UnitySteer2D.Behaviors;

namespace JallaNia
{
    public class SkillFlash : SkillModel
    {
        [SerializeField] GameObject m_Ball;
        [SerializeField] ThunderLine m_Line;
        [SerializeField] GameObject m_Lightning;
        [SerializeField] GameObject m_Explosion;

        /// <summary>
        /// m_DieFishes and m_OddsList are parallel lists: index i of one belongs to index i of the
        /// other. Entries in m_DieFishes can be null when a fish is not present on this client.
        /// </summary>
        List<Fish2D>    m_DieFishes;
        List<int>       m_OddsList;
        Fish2D          m_TargetLightFish;
        bool m_IsExplosionLine;
        /// <summary>
        /// Starts at 1; UseSkill overwrites it with the server's total odds.
        /// </summary>
        int             m_TotalOdds         = 1;
        double          m_TotalWin;
        /// <summary>
        /// The win per unit of odds; every award and coin drop below is an odds value multiplied by
        /// this.
        /// </summary>
        double          m_Bet               = 1f;
        /// <summary>
        /// How long each ball and thunder-line effect lives before it is force-despawned.
        /// </summary>
        float           m_Duration          = 1.8f;
        int             m_FlashID           = -1;

        /// <summary>
        /// Size factor used for the ball scale in SetBall and sent as the size with the flash
        /// fish's own award.
        /// </summary>
        const float     LIGHTING_SIZE       = 1.0f;

        /// <summary>
        /// The bet is derived from the totals; for example, a WinScore of 600 with TotalOdds of 30
        /// gives m_Bet 20. TotalOdds of 0 gives m_Bet 0 instead of dividing by zero.
        /// </summary>
        public void UseSkill(Fish2D FlashFish, List<Fish2D> FishList, List<int> OddsList, int TotalOdds, double WinScore)
        {
            m_FlashID = FlashFish.sid;
            bool _IsOtherPlayer = !(SeatID == ValriZo.GameClient.Instance.getGameSystem().getMainPlayerSeat());

            // Both effects start hidden so that ShowLightning can switch each one on at its own
            // step.
            m_Lightning.SetActive(false);
            m_Explosion.SetActive(false);
            m_TotalWin      = WinScore;
            m_TotalOdds     = TotalOdds;
            m_Bet           = ((m_TotalOdds == 0) ? 0 : m_TotalWin / m_TotalOdds);
            m_TargetLightFish = FlashFish;
            m_DieFishes     = FishList;
            m_OddsList      = OddsList;
            m_TargetLightFish.FlashSharkMovingStop();

            ShowDeclaredBoard(
                2, 
                "SpecialDeclare_Flash", 
                "21_flash_title", 
                0, -1, 
                0
            , 0, 0, () =>
            {
                m_DeclaredBoard.id = m_FlashID;
                if (!_IsOtherPlayer)
                {
                    DOVirtual.DelayedCall(1.25f, () =>
                    {
                        ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10f);
                        m_DeclaredBoard.isIntial = true;
                    }).SetUpdate(true);
                }
                else
                {
                   ShowAwardsManager.Instance.RefreshDeclareBoard(SeatID, 10f);
                   m_DeclaredBoard.isIntial = true; 
                }

                // The lightning sequence starts only after the board exists, because later steps
                // add fish ids and the final money to it.
                StartCoroutine(ShowLightning());
            });
            base.UseSkill();
        }



        /// <summary>
        /// The list cleared here is the same List object the caller passed into UseSkill.
        /// </summary>
        public override void UnuseSkill()
        {
            m_DieFishes.Clear();
            base.UnuseSkill();
        }

        IEnumerator ShowLightning()
        {
            // Waits one frame before any fish is killed.
            yield return null;
            m_TargetLightFish.HitPostion(Vector3.zero);
            // The flash fish dies first and is frozen for 10 s, so it stays in place while the
            // lines are drawn from it.
            m_TargetLightFish.Kill(SeatID, true, 0, 5, (int)SkillType);
            m_TargetLightFish.SetNewFrozenState(10.0f);

            AddFishIDToDeclared(m_TargetLightFish.sid);

            if (m_Lightning)
            {
                m_Lightning.transform.position = m_TargetLightFish.transform.position;
                m_Lightning.SetActive(true);
            }
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("22_flashline_main2" , m_IsPlayerSelf ? 1.0f : 0.4f);

            yield return new WaitForSeconds(1.0f);
            // The board shows the total win after 1 s, before any single award has been reported.
            SetDeclaredFinalMoney(m_TotalWin, m_TotalOdds);

            m_IsExplosionLine = false;
            m_Explosion.transform.position = m_TargetLightFish.transform.position;
            m_Explosion.SetActive(true);
            while (!m_IsExplosionLine) yield return null;
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("22_flashline_main3", m_IsPlayerSelf ? 1.0f : 0.4f);
            
            Fish2D fish     = m_TargetLightFish;
            // The flash fish's award is its odds times m_Bet; for example, odds 10 with m_Bet 20
            // gives 200. It is sent with odds -1 and LIGHTING_SIZE as its size.
            double money    = m_TargetLightFish.odds * m_Bet;
            int kind        = (int)SkillType;
            int killer      = m_FlashID;
            DieFishData LightFishData = GetDieFishData(fish, money, -1, kind, 0 , LIGHTING_SIZE , killer);
            m_SkillSystem.SendShowFishAward(SeatID, LightFishData);
            for (int i = 0 ; i < m_DieFishes.Count ; i ++)
            {
                Fish2D _Fish = m_DieFishes[i];
                // A fish missing on this client gets no effect; its award drops as coins instead.
                // The x direction is -1200 for seats 0 and 2 and 1200 for the others, and the y
                // direction is 320 when the main player's seat is above 1, otherwise -320.
                if (_Fish == null)
                {
                    Vector3 _Dir  = new Vector3(SeatID == 0 || SeatID == 2 ? -1200 : 1200,(m_GameSystem.getMainPlayerSeat() > 1 ? 320 : -320) , 0);
                    DropItemManager.Instance.DropCoins(50, m_Bet * m_OddsList[i],(int)SkillType, SeatID, _Dir, -1, -1, 0, 1.5f, m_FlashID);
                    continue;
                }
                AddFishIDToDeclared(_Fish.sid);
                // _Fish is declared inside the loop, so each spawn callback captures its own fish
                // rather than the last one in the list.
                SourceManager.Instance.SpawnEffect("Skill_FlashBall", (BallObj) =>
                {
                    if (BallObj != null)
                    {
                        SetBall(_Fish, BallObj);
                        SourceManager.Instance.EffectForceDespawn(BallObj, m_Duration);
                    }
                });
                SourceManager.Instance.SpawnEffect("Skill_FlashLine", (LineObj) =>
                {
                    LineObj.gameObject.name = "Skill_Flash_Line" + _Fish.sid;
                    LineObj.transform.position = m_TargetLightFish.transform.position;
                    SourceManager.Instance.EffectForceDespawn(LineObj, m_Duration);
                    ThunderLine Thunder = LineObj.GetComponent<ThunderLine>();
                    Thunder.PlayThunder(m_TargetLightFish.gameObject, _Fish.gameObject);
                });
                _Fish.HitPostion(Vector3.zero);
                float _QueueStayTime = 0;
                // Only double or winnings fish get a queue stay time; every other fish uses 0,
                // which is passed both to the award data and to Kill.
                if (_Fish.kind.IsDoubleFish() || _Fish.kind.IsWinningsFish())
                {
                    _QueueStayTime = FishMaintainer.Instance.GetFishStayTime((int)_Fish.kind, false, _Fish.kind.IsWinningsFish(), m_OddsList[i]);
                    _QueueStayTime = GetQueueStayTime(_QueueStayTime);
                }
                // The locals declared for the flash fish are reused here for each listed fish,
                // with that fish's own odds and stay time.
                fish     = _Fish;
                money    = m_OddsList[i] * m_Bet;
                kind     = (int)SkillType;
                float time = _QueueStayTime;
                killer   = m_FlashID;
                int odds = m_OddsList[i];
                DieFishData FishData = GetDieFishData(fish, money, odds , kind, time, 0 , killer);
                // A negative win is logged, but the award is still sent.
                if (FishData.Wins < 0)
                {
                    Debug.LogError("_Data.Wins < 0 ! , : " + FishData.Wins + ", " + FishData.Odds + ", " + m_Bet);
                }
                m_SkillSystem.SendShowFishAward(SeatID, FishData);
                _Fish.Kill(SeatID, true, _QueueStayTime, 2f, (int)SkillType);
            }
            yield return new WaitForSeconds(0.5f);

            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayOneShot("23_flashcirc_main" , m_IsPlayerSelf ? 1.0f : 0.4f);

            // m_SIGN_SHOW_TIME comes from the base SkillModel and sets how long the result stays
            // on screen before the closing sound.
            yield return new WaitForSeconds(m_SIGN_SHOW_TIME);
            
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("24_flashend_main" , m_IsPlayerSelf ? 1.0f : 0.4f);
                // m_FlashFishCount is shared by every flash skill; the looping line sound is
                // stopped only when this decrement brings it to 0 or below, so overlapping flashes
                // keep it playing.
                AudioManager.Instance.m_FlashFishCount--;
                if(AudioManager.Instance.m_FlashFishCount <= 0)
                    AudioManager.Instance.StopSound("22_flashline_main");
            }

            m_Lightning.SetActive(false);

            UnuseSkill();
        }

        /// <summary>
        /// Attaches the ball to the fish and scales it so its width matches the fish's larger bound
        /// side, corrected for this skill's own x scale. For example, fish bounds of 200 by 120, a
        /// ball width of 50 and a skill scale of 1 give a scale of 4.
        /// </summary>
        GameObject SetBall(Fish2D Fish, GameObject BallObj)
        {
            BallObj.transform.parent = Fish.transform;
            BallObj.name = "Skill_Flash_Ball" + Fish.sid;
            BallObj.transform.localPosition = Vector3.zero;
            BallObj.transform.localScale = Vector3.one;

            Renderer BallSpiRender = BallObj.GetComponentInChildren<Renderer>();
            // If the fish has no SpriteLayerHandler in its children, one is added to the fish
            // itself so that its bounds can be read.
            SpriteLayerHandler FishSpriterHandler = Fish.GetComponentInChildren<SpriteLayerHandler>() ??
                                               Fish.gameObject.AddComponent<SpriteLayerHandler>();
            Bounds FishBound = FishSpriterHandler.GetBounds();
            float FishBoundSize = Mathf.Max(FishBound.size.x, FishBound.size.y);
            float Scale = (FishBoundSize / BallSpiRender.bounds.size.x /
                              transform.localScale.x) *
                             LIGHTING_SIZE;
            Scale *= 1.0f;
            BallObj.transform.localScale = new Vector3(Scale , Scale, 1);
            return BallObj;
        }

        /// <summary>
        /// Called when the explosion finishes: it hides the explosion and releases the wait in
        /// ShowLightning.
        /// </summary>
        public void OnExplosionEnd()
        {
            m_Explosion.SetActive(false);
            OnExplosionShowThunder();
        }

        /// <summary>
        /// Releases the wait in ShowLightning without hiding the explosion, so the thunder lines
        /// can start while it still plays.
        /// </summary>
        public void OnExplosionShowThunder()
        {
            m_IsExplosionLine = true;
        }
    }
}
