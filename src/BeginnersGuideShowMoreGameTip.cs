/*
 * On start, loads the ShowLobbyMoreGameTip prefab from Resources and instantiates it under the
 * object tagged MessageRoot, at local origin and unit scale; if either one is missing, nothing is
 * created.
 */
using UnityEngine;

/// <summary> 顯示可體驗遊戲 </summary>
public class BeginnersGuideShowMoreGameTip : MonoBehaviour
{
    private string m_DialogName = "ShowLobbyMoreGameTip";

    private void Start()
    {
        StartDialog();
    }

    private void StartDialog()
    {
        var resource = Resources.Load(m_DialogName);
        var Targer = GameObject.FindWithTag("MessageRoot");

        if (resource != null && Targer != null)
        {
            var _diag = GameObject.Instantiate(resource, Targer.transform) as GameObject;
            _diag.transform.localPosition = Vector3.zero;
            _diag.transform.localScale = Vector3.one;
        }
    }
}
