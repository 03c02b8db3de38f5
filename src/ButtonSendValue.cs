/*
 * Holds one int, float, string and bool value per button, with no behavior.
 */
using UnityEngine;

/// <summary>
/// 用來在NGUI 的按紐傳送一個值
/// </summary>

public class ButtonSendValue : MonoBehaviour
{

    public int m_iInt;

    public float m_fFloat;

    public string m_sString;

    public bool m_isBool;
}
