/*
 * Shows the top three ranking entries in three fixed slots. Start instantiates one prefab copy per
 * slot at the left, center and right x positions. SetRankData parses the JSON entries into
 * RankItemData, then starts a coroutine that fills the slots one after another, 0.1 s apart, and
 * hides any slot without data. SetVisible shows or hides the whole list by moving it vertically
 * rather than deactivating it.
 */
using System.Collections;
using FishCore;
using UnityEngine;

namespace Arena
{
    // 排行榜的前三名
    public class RankTopListCtrl : MonoBehaviour
    {
        [Header("【Object Reference】")]
        public RankItem m_RankTopItemPrefab;

        [Header("【Parameter Setting】")]
        [Tooltip("物件在排行榜左側的 X 軸位置")]
        public float m_LeftXPos;

        [Tooltip("物件在排行榜中間的 X 軸位置")]
        public float m_CenterXPos;

        [Tooltip("物件在排行榜右側的 X 軸位置")]
        public float m_RightXPos;

        /// <summary>
        /// Index 0 is the left slot, 1 the center and 2 the right; the array length fixes how many
        /// slots are filled.
        /// </summary>
        private RankItem[] m_RankTopItemAry = new RankItem[3];

        public void Start()
        {
            //Left One
            m_RankTopItemAry[0] = new RankItem();
            // The prefab copy is stored in the slot and parented to this object at that slot's x.
            m_RankTopItemAry[0] = Instantiate(m_RankTopItemPrefab);
            m_RankTopItemAry[0].transform.parent = transform;
            m_RankTopItemAry[0].transform.localPosition = new Vector3(m_LeftXPos, 0.0f, 0.0f);
            m_RankTopItemAry[0].transform.localScale = Vector3.one;

            //Center One
            m_RankTopItemAry[1] = new RankItem();
            m_RankTopItemAry[1] = Instantiate(m_RankTopItemPrefab);
            m_RankTopItemAry[1].transform.parent = transform;
            m_RankTopItemAry[1].transform.localPosition = new Vector3(m_CenterXPos, 0.0f, 0.0f);
            m_RankTopItemAry[1].transform.localScale = Vector3.one;

            //Right One
            m_RankTopItemAry[2] = new RankItem();
            m_RankTopItemAry[2] = Instantiate(m_RankTopItemPrefab);
            m_RankTopItemAry[2].transform.parent = transform;
            m_RankTopItemAry[2].transform.localPosition = new Vector3(m_RightXPos, 0.0f, 0.0f);
            m_RankTopItemAry[2].transform.localScale = Vector3.one;
        }

        public void SetRankData(JSON[] _jsonData)
        {
            // One entry per JSON element with no upper limit; entries past the third are parsed
            // but never shown.
            RankItemData[] _rankData = new RankItemData[_jsonData.Length];

            for (int i = 0; i < _jsonData.Length; i++)
            {
                JSON _jItem = _jsonData[i];

                _rankData[i] = new RankItemData();
                _rankData[i].m_strUserID = _jItem.ToString("user_id");
                _rankData[i].m_strNickName = _jItem.ToString("nickname");
                // The third-party type, ID and URL are written through the ref arguments.
                BaseFunc.ThirdPartyDataParse(_jItem.ToJSON("third_party_info"),
                    ref _rankData[i].m_strThirdPartyType, ref _rankData[i].m_strThirdPartyID, ref _rankData[i].m_strThirdPartyURL);
                _rankData[i].m_strCountry = _jItem.ToString("country");
                _rankData[i].m_iRank = _jItem.ToInt("rank");
            }

            StartCoroutine(UpdateDataAnima(_rankData));
        }

        public void SetVisible(bool _isVisible)
        {
            if (_isVisible)
            {
                transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }
            else
            {
                // Hidden by moving it 1000 units up, so the object stays active and a running fill
                // coroutine goes on.
                transform.localPosition = new Vector3(0.0f, 1000.0f, 0.0f);
            }
        }

        IEnumerator UpdateDataAnima(RankItemData[] _topRankDataAry)
        {
            // For example, with two entries slots 0 and 1 are shown and slot 2 is hidden,
            // finishing after about 0.3 s because of the wait after each slot.
            for (int i = 0; i < m_RankTopItemAry.Length; i++)
            {
                if (i < _topRankDataAry.Length)
                {
                    m_RankTopItemAry[i].SetVisible(true);
                    // Marks the parsed entry as TOP before SetData so the item is drawn in the
                    // top-list style.
                    _topRankDataAry[i].m_RankType = RankItemType.TOP;
                    m_RankTopItemAry[i].SetData(_topRankDataAry[i], true);
                }
                else
                {
                    m_RankTopItemAry[i].SetVisible(false);
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
