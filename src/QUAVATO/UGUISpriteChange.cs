/*
 * Swaps the picture shown by a SpriteRenderer, a UGUI Image, or both, to one entry of a shared
 * sprite array picked by index, and turns both on or off together. Either target may be missing,
 * and each call updates only the targets that are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
	// Unity UI Slot's ChangeSprite Model
	public class UGUISpriteChange : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer m_Sprite;
        //UI物件 (UGUI)
        [SerializeField]
		Image m_Image;
		[SerializeField]
		bool m_bNeedNativeSize;

        public Sprite[] m_SpriteAry;

		public Image TargetImage
		{
			get
			{
				return m_Image;
			}
		}
		
		void Awake()
        {
            // When no SpriteRenderer is assigned in the Inspector, this falls back to one on the
            // same GameObject.
            if (m_Sprite == null)
            {
                m_Sprite = GetComponent<SpriteRenderer>();
            }
        }
		
		#region function
        public void ChangeSprite(int _index)
        {
            // An index at or past the array length leaves both targets unchanged.
            if (_index < m_SpriteAry.Length)
            {
                if (m_Sprite != null)
                    m_Sprite.sprite = m_SpriteAry[_index];
				
				//UI物件 (UGUI)
				if (m_Image != null)
				{
					m_Image.sprite = m_SpriteAry[_index];
					if(m_bNeedNativeSize){
						m_Image.SetNativeSize();
					}
				}
				
            }
        }
	
		public void SetEnable(bool _bIsShow)
		{
			if (m_Sprite != null)
			{
				m_Sprite.enabled = _bIsShow;
			}
			//UI物件 (UGUI)
			if (m_Image != null)
			{
				m_Image.enabled = _bIsShow;
			}
		}
		#endregion
    }
}
