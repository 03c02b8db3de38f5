/*
 * Shows or hides a red-dot marker. Awake builds a hidden child UISprite from the inspector atlas,
 * sprite name and depth. SetActive and SetCount then toggle that sprite together with an optional
 * notice object and an optional Animator bool parameter.
 */
using UnityEngine;

public class RedDotNotification : MonoBehaviour 
{
	[Header("【Static Reference】")]
	public UIAtlas m_UIAtlas;
	[Header("【Parameter Setting】")]
    public string m_SpriteName = "Lobby_Btn_new_empty";
    public int m_iDepth;
	private UISprite m_UISprite;

	[Header("Optional")]
	[SerializeField]
	private Transform m_sNoticeObjTf;

	[Header("Optional")]
	[SerializeField]
	private Animator m_Animator;
	[SerializeField]
	private string m_sAnimattorParameters;
	[SerializeField]
    private bool m_bNeedScaleUp = true;
    
	void Awake () 
	{
        // The sprite is built once here, so later changes to the atlas, name or depth fields do
        // not reach it.
        m_UISprite = new GameObject().AddComponent<UISprite>();
        m_UISprite.gameObject.name = "RedDotSprite";
        m_UISprite.transform.parent = transform;
        m_UISprite.atlas = m_UIAtlas;
        m_UISprite.spriteName = m_SpriteName;
        m_UISprite.MakePixelPerfect();
        // Places the sprite one unit from the parent origin on every axis.
        m_UISprite.transform.localPosition = Vector3.one;
        if (m_bNeedScaleUp) {
            // MakePixelPerfect sizes the sprite first, and this scale multiplies that size.
            m_UISprite.transform.localScale = Vector3.one * 1.69f;
        }
        else{
            m_UISprite.transform.localScale = Vector3.one;
        }
        m_UISprite.depth = m_iDepth;
        SetActive(false);
	}

    public void SetActive(bool _isActive)
    {
        // The sprite is null before Awake runs, so earlier calls leave it untouched.
        if (m_UISprite != null) {
            m_UISprite.gameObject.SetActive(_isActive);
        }
        
        if (m_sNoticeObjTf != null)
        {
            m_sNoticeObjTf.gameObject.SetActive(_isActive);
        }

        if (m_Animator != null)
        {
            // The bool is written only when it differs from the current value. If an Animator is
            // assigned, m_sAnimattorParameters must name a bool parameter on it.
            if (m_Animator.GetBool(m_sAnimattorParameters) != _isActive)
            {
                m_Animator.SetBool(m_sAnimattorParameters, _isActive);
            }
        }
    }

	public void SetCount(int _iCount)
	{
        // Any positive count shows the marker, and zero or a negative count hides it. Unlike
        // SetActive, this sets the Animator bool on every call.
        if (_iCount > 0)
        {
            if (m_UISprite != null) {
                m_UISprite.gameObject.SetActive(true);
            }
            
            if (m_sNoticeObjTf != null)
            {
                m_sNoticeObjTf.gameObject.SetActive(true);
            }
            if (m_Animator != null)
            {
                m_Animator.SetBool(m_sAnimattorParameters,true);
            }
        }
        else
        {
            if (m_UISprite != null) {
                m_UISprite.gameObject.SetActive(false);
            }
           
            if (m_sNoticeObjTf != null)
            {
                m_sNoticeObjTf.gameObject.SetActive(false);
            }

            if (m_Animator != null)
            {
                m_Animator.SetBool(m_sAnimattorParameters, false);
            }
        }
    }

}
