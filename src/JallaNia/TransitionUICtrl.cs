/*
 * In PK tournament mode, hides the default UI root and spawns the bundled PK loading page under
 * m_UIAnchor on the UI layer, keeping the prefab's local position and scale; otherwise it enables
 * the default root. The PK test is the same as the one SceneLoading uses.
 */
using UnityEngine;

namespace JallaNia
{
    public class TransitionUICtrl : MonoBehaviour
    {
        public GameObject m_UIRoot;
        public Transform m_UIAnchor;

        void Awake()
        {
            if (DragonCtrl.MachineState == DragonCtrl.DragonState.FISH_HUNTER_PK_TOURNAMENT_LOBBY && DragonCtrl.sFishHunterData != null
                && DragonCtrl.sFishHunterData.sChooseRoom == "pk")
            {
                if (m_UIRoot != null) m_UIRoot.SetActive(false);

                GameObject originObj = BundleCtrl.Instance.GetResObject("LoadingPage_FHPKTournament") as GameObject;
                if (originObj != null)
                {
                    GameObject objNew = null;
                    objNew = Instantiate(originObj) as GameObject;
                    // Without an anchor the copy stays unparented at its spawn position.
                    if (objNew != null && m_UIAnchor != null)
                    {
                        // Only the root object's layer is set; its children keep their own layers.
                        objNew.layer = LayerMask.NameToLayer("UI");
                        Transform origTrans = originObj.transform;
                        Transform newTrans = objNew.transform;
                        newTrans.parent = m_UIAnchor;
                        newTrans.localPosition = origTrans.localPosition;
                        newTrans.localScale = origTrans.localScale;
                    }
                }
            }
            else if (m_UIRoot != null)
            {
                m_UIRoot.SetActive(true);
            }
        }
    }
}
