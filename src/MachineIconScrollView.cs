/*
 * Wraps the lobby icon list's UIPanel and UIScrollView and exposes its view size, softness and
 * drag state to other lobby code through a static MonoRef. On Awake it restores the scroll
 * position that MachineIconMenuManager.EnterMachine saved into DragonCtrl before leaving the
 * lobby. It then clears the saved values so the restore happens only once. SetViewSize sizes the
 * clip region from the screen width.
 */
using UnityEngine;

public class MachineIconScrollView : MonoBehaviour {

	static MachineIconScrollView s_monoRef = null;
	public static MachineIconScrollView MonoRef{
		get{
			return s_monoRef;
		}
	}
	public UIPanel m_ScrollPanel;
	public UIScrollView m_IconScrollView;
	
	public UICenterOnChild m_UICenterOnChild = null;
	
	void Awake(){
		s_monoRef = this;
		// Inspector references are optional, and any missing one is looked up on the same
		// GameObject.
		if(m_ScrollPanel == null){
			m_ScrollPanel = this.gameObject.GetComponent<UIPanel>();
		}
		if(m_IconScrollView == null){
			m_IconScrollView = this.gameObject.GetComponent<UIScrollView>();
		}
		// The restore runs only when both saved values are non-zero. A saved value of exactly 0 on
		// either one is treated as nothing saved.
		if(DragonCtrl.s_fRecordMachineMenuObjX != 0 && DragonCtrl.s_fRecordMachineMenuPanelX != 0){
			Vector3 oldPos = this.gameObject.transform.localPosition;
			this.gameObject.transform.localPosition = new Vector3(DragonCtrl.s_fRecordMachineMenuObjX, oldPos.y, oldPos.z);

			Vector2 oldClipPos = m_ScrollPanel.clipOffset;
			m_ScrollPanel.clipOffset = new Vector2(DragonCtrl.s_fRecordMachineMenuPanelX, oldClipPos.y);

			// Reset after use, so a later Awake with no new save keeps the default position.
			DragonCtrl.s_fRecordMachineMenuObjX = 0;
			DragonCtrl.s_fRecordMachineMenuPanelX = 0;
		}

		if(m_UICenterOnChild != null) {
			m_UICenterOnChild.enabled = false;
		}
	}
	
	void OnDestroy() {
		s_monoRef = null;
	}
	
	public Vector2 GetViewSize(){
		return m_ScrollPanel.GetViewSize();
	}
	
	public Vector2 GetSoftnessSize(){
		return m_ScrollPanel.clipSoftness;
	}
	
	public bool IsIconScrollViewDragging(){
		return m_IconScrollView.isDragging;
	}
	
	public void SetViewSize() {
		int iPosX = 440;

		
		float fResizeRate = BaseFunc.GetResizeRate(1.5f);
		float fwidget_x, fwidget_y,finit_visible_x,finit_visible_y;

		float fInit_visible_x = UnityEngine.Screen.width / BaseFunc.GetRootPixelMultiplier() / fResizeRate;
		float fInitShow = fInit_visible_x - (BaseFunc.IsPadScale ? 250 : 140);

		fwidget_x = (fInit_visible_x - iPosX) / 2 + iPosX - fInit_visible_x / 2;
		fwidget_y = 0;

		finit_visible_x = fInitShow;
		finit_visible_y = 1500;

		// The visible width is the screen width converted to UI units by the root multiplier and
		// resize rate, minus 250 on pad scale or 140 otherwise. The height is fixed at 1500.
		m_ScrollPanel.baseClipRegion = new Vector4(0, fwidget_y, finit_visible_x, finit_visible_y);

		// In the RICH_LOBBY state the region is replaced by the full converted screen width and
		// the 1500 height, both divided by s_f1920x1080ScaleSize, with no side margin subtracted.
		if(DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY) {
			float fSoftness = m_ScrollPanel.clipSoftness.x;
			m_ScrollPanel.baseClipRegion = new Vector4(0, 0, fInit_visible_x / BaseFunc.s_f1920x1080ScaleSize, finit_visible_y / BaseFunc.s_f1920x1080ScaleSize);
		}

	}
}
