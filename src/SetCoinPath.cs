/*
 * Moves the end point of a coin path onto the top bar's coin symbol at Start. The start and mid
 * points stay where they were placed.
 */
using UnityEngine;

public class SetCoinPath : MonoBehaviour {

    public Transform m_SB_Start = null; 
    public Transform m_SB_Mid = null;
    public Transform m_SB_End = null;

    void Start() {
        if (TopBarMainRoot.MonoRef != null && m_SB_End != null) {
            Transform EndTrans = TopBarMainRoot.MonoRef.GetCoinSymbolTransform();
            m_SB_End.position = EndTrans.position;
        }
    }
}
