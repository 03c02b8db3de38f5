/*
 * Debug buttons that send shoot and hit requests to ArkSystem_Handler.Instance, reading their
 * inputs from the InputField components under this object's parent, matched by GameObject name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArkSystem_handler_Debug : MonoBehaviour
{
    public void Shoot()
    {
        // Random.Range with int arguments excludes the maximum, so the point falls within
        // 0..width-1 and 0..height-1.
        int x = UnityEngine.Random.Range(0, Screen.width);
        int y = UnityEngine.Random.Range(0, Screen.height);
        int level = 1;

        int idr = 0;
        string id = string.Empty;
        int iCannonLevel = 0;

        UnityEngine.UI.InputField[] tmpObjs = this.transform.parent.GetComponentsInChildren<UnityEngine.UI.InputField>();
        foreach (UnityEngine.UI.InputField tmpObj in tmpObjs)
        {
            if (tmpObj.gameObject.name == "BulletID")
            {
                id = tmpObj.text;
            }
        }
        ArkSystem_Handler.Instance.ShootRequest(x, y, level, idr, iCannonLevel, "0123456789", false);
    }

    public void Hit()
    {
        string bulletId = string.Empty;
        int multiple = 0;
        List<int> fishIDs = new List<int>();
        // Searches every child of the parent, so if several fields share a name, the last one
        // found wins.
        UnityEngine.UI.InputField[] tmpObjs = this.transform.parent.GetComponentsInChildren<UnityEngine.UI.InputField>();
        foreach (UnityEngine.UI.InputField tmpObj in tmpObjs)
        {
            if (tmpObj.gameObject.name == "BulletID")
            {
                bulletId = tmpObj.text;
            }
            else if (tmpObj.gameObject.name == "FishID")
            {
                // Each field named FishID adds one id. int.Parse throws a FormatException on empty
                // or non-numeric text, which stops the method before HitRequest is sent.
                fishIDs.Add(int.Parse(tmpObj.text));
            }
        }
        ArkSystem_Handler.Instance.HitRequest(bulletId, multiple, fishIDs);
    }


}
