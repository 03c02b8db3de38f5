/*
 * Switches a down bar between its original and event layouts, optionally sets the button texture,
 * and forwards clicks to the inherited OnBtnClick callback.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class GameEvent_DownbarTresureBowl : GameEvent_Base
{
    public Transform m_DownbarOriginUI;
    public Transform m_DownbarEventUI;
    public UITexture m_BtnUITexture;

    public override void GameEventSwitch(bool _isOn, object _object = null)
    {
        if (m_DownbarEventUI.gameObject.activeSelf != _isOn)
        {
            m_DownbarEventUI.gameObject.SetActive(_isOn);
        }
        // Checked against _isOn itself, so the original bar always ends up in the opposite state
        // to the event bar.
        if (m_DownbarOriginUI.gameObject.activeSelf==_isOn)
        {
            m_DownbarOriginUI.gameObject.SetActive(!_isOn);
        }

        if (_object != null)
        {
            try
            {
                // An object that is not a Texture becomes null through as, so the texture is
                // cleared instead of an exception being thrown.
                m_BtnUITexture.mainTexture = _object as Texture;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        base.GameEventSwitch(_isOn);
    }

    public void ClickBtn()
    {
        if (OnBtnClick != null)
        {
            OnBtnClick();
        }
    }

    public override void OnDestroy()
    {
        m_BtnUITexture.mainTexture = null;
        base.OnDestroy();
    }
}
