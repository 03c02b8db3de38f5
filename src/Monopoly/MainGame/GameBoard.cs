/*
 * Builds and addresses the spaces of the Monopoly board. Board positions come from
 * m_SpaceLocationList, and InitBoard fills them from SpaceInfo data, reusing existing Space
 * objects and cloning m_SpaceBase for missing ones. The other methods pass effect and layer
 * requests to the space at a given index and ignore indices outside their accepted range.
 */
using Monopoly.MainGame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Monopoly.MainGame
{
    public class GameBoard : MonoBehaviour
    {
        public Space m_SpaceBase;

        public List<Transform> m_SpaceLocationList = new List<Transform>();

        public List<Space> m_SpacesList = new List<Space>();

        /// <summary>
        /// Per-index layer offset, applied only when a space is newly created for that slot.
        /// </summary>
        public List<int> m_SpacesLayerOffset = new List<int>();

        /// <summary>
        /// 測試用的方法
        /// </summary>
        public void UITesting_InitBoard(JSON _data)
        {
            // Parses each space_list entry into a SpaceInfo and passes the array on to InitBoard.
            JSON[] _spaceList = _data.ToArray<JSON>("space_list");
            SpaceInfo[] _spaceInfoAry = new SpaceInfo[_spaceList.Length];

            for (int i = 0; i < _spaceList.Length; i++)
            {
                JSON _spaceJson = _spaceList[i];
                _spaceInfoAry[i] = new SpaceInfo();
                _spaceInfoAry[i].JsonToSpaceInfoParser(_spaceJson);
            }

            InitBoard(_spaceInfoAry);
        }

        public void InitBoard(SpaceInfo[] _spaceInfoAry)
        {
            MonopolyCtrl.Instance.DebugLog("Initial Board");

            // The loop runs over location slots: data entries beyond the slot count are ignored,
            // and slots beyond the data length are left as they are.
            for (int i = 0; i < m_SpaceLocationList.Count; i++)
            {
                if (i < _spaceInfoAry.Length)
                {
                    if (i < m_SpacesList.Count && m_SpacesList[i] != null)
                    {
                        Space space = m_SpacesList[i];
                        space.SetUI(_spaceInfoAry[i]);
                    }
                    else
                    {
                        // A new space is parented to its slot and appended to m_SpacesList; its
                        // name is zero-padded, so index 3 becomes Space_03.
                        Space space = GameObject.Instantiate(m_SpaceBase) as Space;
                        space.transform.parent = m_SpaceLocationList[i];
                        space.transform.localPosition = Vector3.zero;
                        space.transform.localScale = Vector3.one;
                        space.gameObject.name = string.Format("Space_{0:00}", i);
                        space.gameObject.SetActive(true);
                        space.SetUI(_spaceInfoAry[i]);
                        m_SpacesList.Add(space);

                        if (i < m_SpacesLayerOffset.Count)
                            space.OffsetLayer(m_SpacesLayerOffset[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every space at once and empties the list, so the next InitBoard creates all
        /// spaces again.
        /// </summary>
        public void ClearBoard()
        {
            for (int i = 0; i < m_SpacesList.Count; i++)
                DestroyImmediate(m_SpacesList[i].gameObject);

            m_SpacesList.Clear();
        }

        /// <summary>
        /// Accepts any index from 0 to count-1.
        /// </summary>
        public void SetSpaceLandOnHintAndCollect(int _idx)
        {
            if (_idx >= 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].PlayLandOnAndCollectEffect();
        }

        public void SetSpaceGoThroughHint(int _idx)
        {
            if (_idx >= 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].PlayGoThroughEffect();
        }

        /// <summary>
        /// This and the following feature methods accept indices from 1 to count-1 only, so index 0
        /// is never touched.
        /// </summary>
        public void SetSpaceSpecialItemLayer(int _idx, int _layer)
        {
            if (_idx > 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].SetFeatureLayer(_layer);
        }

        public void ResetSpaceSpecialItemLayer(int _idx)
        {
            if (_idx > 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].ResetFeatureLayer();
        }

        public void SpaceSpecialItemHide(int _idx)
        {
            if (_idx > 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].FeatureHide();
        }

        public void SetSpaceSpecialItemShow(int _idx)
        {
            if (_idx > 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].PlayTokenLeaveAndFeatureObjAppear();
        }

        public void PlayJPEffect(int _idx)
        {
            if (_idx > 0 && _idx < m_SpacesList.Count)
                m_SpacesList[_idx].PlayJPEffect();
        }
    }
}
