/*
 * Keeps one toggle flag per button in a group and keeps each button's look in step with its flag.
 * Start wires every button in m_ButtonObjList to SelectButton and gives it a false flag, so
 * m_MultipleChoiseButtonList and m_ButtonBoolList stay parallel, index for index. A click arrives
 * with the button's m_iIndex, flips that flag, redraws that button and, if enabled, sends the
 * index to a target object by method name. Public methods read, overwrite or clear the flags, or
 * append buttons later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultipleChoiseManager : MonoBehaviour {

	[SerializeField]
	public List<Transform> m_ButtonObjList = new List<Transform>();
	public bool m_isDefauftAllUnSelect;

	public bool m_isAutoSendMessage;
	public Transform m_TargetObj;
	public string m_sFunctionName;

	// Action Assignment
	public List<MultipleChoiseButton> m_MultipleChoiseButtonList;
	public List<bool> m_ButtonBoolList;

	//======================================================
	void Start () {
        Init();
    }

    void Init()
    {
    	if( m_ButtonObjList.Count == 0)
    	{
    		return;
    	}

    	for(int i = 0; i < m_ButtonObjList.Count; ++i)
    	{
    		// Each listed object must carry a MultipleChoiseButton, and its inspector-set m_iIndex
    		// must equal its position here, since clicks index both lists by it.
    		MultipleChoiseButton _Button = m_ButtonObjList[i].gameObject.GetComponent<MultipleChoiseButton>();
    		m_MultipleChoiseButtonList.Add( _Button);
    		_Button.OnMultipleChoiseEvent += new EventHandler(SelectButton);
            m_ButtonBoolList.Add(false);
    	}
    	//初始選項
    	if(m_isDefauftAllUnSelect)
    	{
    		// A new bool array is already all false in C#, so the loop only restates it; assigning
    		// it redraws every button in its unchecked look.
    		bool[] _bSelect = new bool[ m_ButtonObjList.Count];
    		for( int i = 0; i < _bSelect.Length; ++i)
    		{
    			_bSelect[i]= false;
    		}
    		AssignMultipleChoiseInfo( _bSelect);
    	}
    	else
    	{
    		SetAssignInfoSprite();
    	}
    }

	public void SelectButton( object sender, EventArgs e)
	{
		MultipleChoiseButton.MultipleChoiseArgs _Agrs;
		_Agrs = e as MultipleChoiseButton.MultipleChoiseArgs;
		SetMultipleChoiseInfo( _Agrs._iSelectIndex);
	}

    private void SetMultipleChoiseInfo( int _iSelectIndex)
    {
    	if( _iSelectIndex < m_ButtonBoolList.Count)
    	{
    		// Clicks toggle: a button at index 2 holding false becomes true and takes its checked
    		// sprite, and a second click returns it to false.
    		m_ButtonBoolList[_iSelectIndex] = !m_ButtonBoolList[ _iSelectIndex];
    		m_MultipleChoiseButtonList[ _iSelectIndex].SetSprite(m_ButtonBoolList[ _iSelectIndex]);
		    if( m_isAutoSendMessage)
		    {
				SendMessageToTargetObj( _iSelectIndex);
		    }
    	}
    	else
    	{
    		Debug.LogError("SetMultipleChoiseInfo out of range");
    	}
    }

    private void SetAssignInfoSprite()
    {
    	for( int i = 0; i < m_MultipleChoiseButtonList.Count; ++i)
    	{
    		m_MultipleChoiseButtonList[i].SetSprite(m_ButtonBoolList[i]);
    	}
    }

    private void SendMessageToTargetObj(int _iSelectIndex)
    {
    	if( m_sFunctionName != string.Empty && m_TargetObj != null)
    	{
    		// The receiver gets only the clicked index, not the new state; it can read that
    		// through GetSingleBoolInfo.
    		m_TargetObj.SendMessage( m_sFunctionName,_iSelectIndex);
    	}
    }

	//Public Function

	//初始化選項
	public bool AssignMultipleChoiseInfo( bool[] _AssignInfo)
	{
		// Size is checked against m_ButtonBoolList, so buttons added with AddItemIntoList
		// count too; e.g. 3 listed + 1 added needs 4 entries.
		if( _AssignInfo.Length == m_ButtonBoolList.Count)
		{
			for( int i = 0; i < _AssignInfo.Length; ++i)
			{
				m_ButtonBoolList[i] = _AssignInfo[i];
			}
			SetAssignInfoSprite();
			return true;
		}	
		return false;
	}

	//取得選項物件的長度
	public int GetMultipleChoiseLength()
	{
		// Counts only the objects listed in the inspector, not buttons appended later by
		// AddItemIntoList.
		return m_ButtonObjList.Count;
	}

	//取得所有的值
	public bool[] GetBoolInfoList()
	{
		// Returns a copy, so changing the returned array leaves the stored flags untouched.
		bool[] _bAssignInfo = new bool[ m_ButtonBoolList.Count];

		for( int i = 0; i < m_ButtonBoolList.Count; ++i)
		{
			_bAssignInfo[i] = m_ButtonBoolList[i];
		}
		return _bAssignInfo;
	}

	//取得單個值
	public bool GetSingleBoolInfo( int _iIndex)
	{
		if(_iIndex >= m_ButtonBoolList.Count)
		{
			Debug.LogError("GetSingleBoolInfo out of range");
			return false;
		}
		return m_ButtonBoolList[ _iIndex];
	}

	//清空
	public void CleanAll()
	{
		bool[] _bAssignInfo = new bool[ m_ButtonBoolList.Count];

		for( int i = 0; i < m_ButtonBoolList.Count; ++i)
		{
			_bAssignInfo[i] = false;
		}
		AssignMultipleChoiseInfo(_bAssignInfo);
	}

	//增加物件
	public void AddItemIntoList( MultipleChoiseButton _Button)
	{
		if( _Button == null)
		{
			return;
		}
		m_MultipleChoiseButtonList.Add( _Button);
		// The index is set to the button's position in the list, so with three buttons already
		// present the new one gets 3 and its clicks reach the flag added just below.
		_Button.m_iIndex = m_MultipleChoiseButtonList.Count - 1;
		_Button.OnMultipleChoiseEvent += new EventHandler( SelectButton);
		m_ButtonBoolList.Add( false);
	}

}
