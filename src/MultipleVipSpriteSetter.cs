/*
 * Passes a VIP level to each configured sprite changer whose own GameObject is active, skipping
 * null entries; an unset or empty list does nothing.
 */
using UnityEngine;

public class MultipleVipSpriteSetter : MonoBehaviour {

    public NGUISpriteChange[] m_SpriteList;

    NGUISpriteChange m_SpriteChanger;

    void OnStart(){
        m_SpriteChanger = GetComponent<NGUISpriteChange>();
    }

    public void SetSpriteVip( int iVip ){

        if(m_SpriteList == null || m_SpriteList.Length == 0){
            return;
        }

        for(int i = 0; i < m_SpriteList.Length; i++){
            if( m_SpriteList[i] != null && m_SpriteList[i].gameObject.activeSelf){
                m_SpriteList[i].ChangeSprite(iVip);
            }
        }
    }
}
