/*
 * Configures a set of wild sprite animations to use one atlas and one frame-name prefix, and
 * switches each one on or off by index.
 */
namespace ALLAVEX
{
  using System.Collections.Generic;
  using UnityEngine;

  public class G49_FeverWildAnimCtrl : MonoBehaviour
  {
    [SerializeField]
    private List<UIAtlas> m_AnimAtlasList;
    [SerializeField]
    private List<string> m_AnimPrefix;
    [SerializeField]
    private List<GameObject> m_WildAnimList;
    /// <summary>
    /// Every listed wild object gets the same atlas and prefix, starts at frame "00", and is set to
    /// loop with a loop value of 2.
    /// </summary>
    public void SetWildAnim(int _atlasIndex,int _prefixIndex)
    {
      for(int i = 0; i < m_WildAnimList.Count; ++i)
      {
        m_WildAnimList[i].GetComponent<UISprite>().atlas = m_AnimAtlasList[_atlasIndex];
        m_WildAnimList[i].GetComponent<UISprite>().spriteName = m_AnimPrefix[_prefixIndex] + "00";
        m_WildAnimList[i].GetComponent<UISpriteAnimationPlus>().namePrefix = m_AnimPrefix[_prefixIndex];
        m_WildAnimList[i].GetComponent<UISpriteAnimationPlus>().style = UITweener.Style.Loop;
        m_WildAnimList[i].GetComponent<UISpriteAnimationPlus>().loop = 2;
      }
    }
    public void ShowWildAnimation(int _index,bool _active)
    {
      m_WildAnimList[_index].SetActive(_active);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
  }

}
