/*
 * Runs a debug GUI that checks whether config files and the asset bundles they list can be
 * downloaded from either the CN or the GB hosts. The button starts two Downloader jobs, one for
 * args.sc and one for the asset config named in the text field, then waits a fixed time and logs
 * whether ArgsCtrl and AstHandler report themselves initialised. If the asset config loaded, every
 * key in AstHandler's dictionary is listed and its download started. AstDownloader's end event
 * adds finished keys to finishList, which turns that key's label green. The handler is attached in
 * OnEnable and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceCheck : MonoBehaviour
{
    /// <summary>
    /// Chosen by the GUI toggle; selects the CN or GB config host and, later, whether bundle URLs
    /// are rewritten to the CN bundle host.
    /// </summary>
    bool m_bIsCN;
    string sCNBundleSite = "http://cn-bundle-store.example";
    string sCNConfigSite = "http://cn-config-store.example";
    string sGBSite = "http://gb-test-store.example";
    string sArgsGBPath = "/config/args.sc";
    string sArgsCNPath = "/config/args_cn.sc";
    string sConfigPath = "/config/";

    /// <summary>
    /// Accumulates one OK or Fail line per checked config each time CheckConfigIsDone runs.
    /// </summary>
    string stringToEdit = string.Empty;

    /// <summary>
    /// Keys whose downloads were started; a key's label is green once the same ID also appears in
    /// finishList.
    /// </summary>
    List<string> assetList = new List<string>();
    List<string> finishList = new List<string>();
    Vector2 scrollPosition = Vector2.zero;

    GUIStyle WhiteStyle = new GUIStyle();
    GUIStyle GreenStyle = new GUIStyle();

    string assetName = string.Empty;

    // Use this for initialization
    void Start()
    {
        WhiteStyle.normal.textColor = Color.white;
        GreenStyle.normal.textColor = Color.green;
    }

    void OnEnable()
    {
        AstDownloader.EndDownloadEvent += AstDownloadEnd;
    }

    void OnDestroy()
    {
        AstDownloader.EndDownloadEvent -= AstDownloadEnd;
    }

    void OnGUI()
    {
        m_bIsCN = GUILayout.Toggle(m_bIsCN, "CN Connect");

        // The text field accepts at most 50 characters.
        assetName = GUILayout.TextField(assetName, 50);

        if (GUILayout.Button("Download Check"))
        {
            // With CN on, the URL is the CN config host plus the CN args path; otherwise it is the
            // GB host plus the GB args path.
            string sSite = m_bIsCN ? sCNConfigSite + sArgsCNPath : sGBSite + sArgsGBPath;
            Downloader Dler = new Downloader(sSite, ArgsCtrl.Instance.InitData, Downloader.FileType.Config, "args.sc", FailDownload);
            Dler.Start();

            sSite = m_bIsCN ? sCNConfigSite + sConfigPath + assetName : sGBSite + sConfigPath + assetName;
            Dler = new Downloader(sSite, AstHandler.Instance.InitData, Downloader.FileType.Config, assetName, FailDownload);
            Dler.Start();

            // The result check runs on a timer rather than on download completion.
            StartCoroutine(CheckConfigIsDone());
        }

        GUILayout.Space(10);

        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(320), GUILayout.Height(400));

        for (int i = 0; i < assetList.Count; ++i)
        {
            if (finishList.Contains(assetList[i]))
            {
                GUILayout.Label(assetList[i], GreenStyle);
            }
            else
            {
                GUILayout.Label(assetList[i], WhiteStyle);
            }           
        }

        GUILayout.EndScrollView();
    }

    IEnumerator CheckConfigIsDone()
    {
        // A config that has not finished within these 3 seconds is reported as Fail, even if it
        // completes later.
        yield return new WaitForSeconds(3.0f);

        if (ArgsCtrl.Instance.IsInitDone)
        {
            Debug.LogError("[RCheck] args.sc ===> OK");
            stringToEdit += "args.sc ===> OK\n";
        }
        else
        {
            Debug.LogError("[RCheck] args.sc ===> Fail");
            stringToEdit += "args.sc ===> Fail\n";
        }
        if (AstHandler.Instance.IsInited)
        {
            Debug.LogError("[RCheck] asset.sc ===> OK");
            stringToEdit += "asset.sc ===> OK\n";
            // Bundle downloads start only when the asset config was parsed.
            StartCoroutine(AssetBundleDownload());
        }
        else
        {
            Debug.LogError("[RCheck] asset.sc ===> Fail");
            stringToEdit += "asset.sc ===> Fail\n";
        }
    }

    IEnumerator AssetBundleDownload()
    {
        foreach (var item in AstHandler.Instance.m_AstDic)
        {
            assetList.Add(item.Key);

            if (m_bIsCN)
            {
                // Only the first file entry of each asset is rewritten, so each entry needs at
                // least one file; the else-if replaces at most one of the two source hosts.
                string sTemp = AstHandler.Instance.m_AstDic[item.Key].m_FileList[0].m_sURL;
                if (sTemp.Contains("cdn-asset.example"))
                {
                    sTemp = sTemp.Replace("cdn-asset.example", "cn-bundle-store.example");
                }
                else if(sTemp.Contains("asset-mirror.example"))
                {
                    sTemp = sTemp.Replace("asset-mirror.example", "cn-bundle-store.example");
                }
                
                AstHandler.Instance.m_AstDic[item.Key].m_FileList[0].m_sURL = sTemp;
            }
            
        }

        // Starts one download per second without waiting for the previous one to end.
        for (int i = 0; i < assetList.Count; ++i)
        {
            Debug.Log("[RCheck] Asset Bundle Key : " + assetList[i], Debug.PrintLevel.all);
            AstHandler.Instance.StartDownload(assetList[i]);
            yield return new WaitForSeconds(1.0f);
        }
    }

    bool FailDownload()
    {
        Debug.LogError("[RCheck] Fail Download!!");
        return true;
    }

    /// <summary>
    /// Progress is ignored; the key comes from vAstData.m_sID, which has to match the dictionary
    /// key for the label to turn green.
    /// </summary>
    bool AstDownloadEnd(AstData vAstData, float fPrgs)
    {
        Debug.Log("[RCheck] Asset Bundle Key Download End: " + vAstData.m_sID, Debug.PrintLevel.all);
        finishList.Add(vAstData.m_sID);
        return true;
    }
}
