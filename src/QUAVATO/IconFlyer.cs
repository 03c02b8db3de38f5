/*
 * Play spawns IconAmount icons from the given pool at a start point and tweens each to the end.
 * Each icon follows the paths in WaysAry in turn, or flies straight to EndPoint when the list is
 * empty. Icons start SpacingTime apart and stay hidden until their tween starts. Each finished
 * icon goes back to the pool and raises Event_OneIconFinished. Event_Finished fires once the count
 * of finished icons reaches IconAmount, so an IconAmount of 0 never raises it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PathologicalGames;
using DG.Tweening;

namespace QUAVATO
{
    public class IconFlyer : MonoBehaviour
    {
        /// 操作整體的icon
        public GameObject IconPrefabs;
        public int IconAmount;

        /// 操作個別Icon
        public float OneFlyTime = 1f;
        public float SpacingTime = 0.1f;
        public Ease FlyEase = Ease.InCirc;
        public List<Vector3[]> WaysAry = new List<Vector3[]>();

        public Action<IconFlyer> Event_OneIconFinished;
        public Action<IconFlyer> Event_Finished;

        private float m_DiffTime = 0;
        private Tweener[] m_Tweener;
        private int m_FinishedIcon;

        private SpawnPool m_CoinPool;

        void OnDestroy()
        {
            if(m_Tweener != null)
            {
                // Kill with complete set to false skips OnComplete, so icons still in flight at
                // destroy time are neither despawned nor counted.
                for(int i = 0; i < IconAmount; i++)
                {
                    DOTween.Kill(m_Tweener[i], false);
                }
            }
        }

        public void Play(Vector3 EndPoint, Transform Parent, SpawnPool CurrentPool)
        {
            Play(this.transform.position, EndPoint, Parent, CurrentPool);
        }

        public void Play(Vector3 StartPoint, Vector3 EndPoint, Transform Parent, SpawnPool CurrentPool)
        {
            m_CoinPool = CurrentPool;
            m_FinishedIcon = 0;

            int indexOfPath = 0;
            int countOfPath = WaysAry.Count;

            m_Tweener = new Tweener[IconAmount];

            for(int i = 0; i < IconAmount; i++)
            {
                Transform CurrentObj = m_CoinPool.Spawn(IconPrefabs, Parent);

                CurrentObj.position = StartPoint;
                CurrentObj.localScale = new Vector3(1f, 1f);

                // Paths are handed out round-robin and EndPoint is ignored. Example: 5 icons and 2
                // paths use paths 0,1,0,1,0, with delays of 0, 0.1, 0.2, 0.3 and 0.4 s at the
                // default spacing.
                if(countOfPath > 0)
                {
                    m_Tweener[i] = CurrentObj.DOPath(WaysAry[indexOfPath], OneFlyTime, PathType.CatmullRom, PathMode.Full3D, 3);
                    indexOfPath++;

                    if(indexOfPath >= countOfPath)
                    {
                        indexOfPath = 0;
                    }
                }
                else
                {
                    m_Tweener[i] = CurrentObj.DOMove(EndPoint, OneFlyTime);
                }

                // The icon is hidden right after spawning and shown in OnPlay, so delayed icons
                // don't sit visible at the start point.
                CurrentObj.gameObject.SetActive(false);

                m_Tweener[i]
                    .SetEase(FlyEase)
                    .SetDelay(SpacingTime * i)
                    .OnPlay(() =>
                    {
                        CurrentObj.gameObject.SetActive(true);
                    })
                    .OnComplete(() =>
                    {
                        m_CoinPool.Despawn(CurrentObj);
                        if(Event_OneIconFinished != null)
                        {
                            Event_OneIconFinished(this);
                        }

                        m_FinishedIcon++;
                        // The count is shared by all icons of the current Play. Play resets it to
                        // 0 and replaces the tween array.
                        if(m_FinishedIcon == IconAmount && Event_Finished != null)
                        {
                            Event_Finished(this);
                        }
                    });
            }
        }
    }
}
