/*
 * Drives asset bundle preloading for the fish room menu and shows a blended progress bar on the
 * matching room items. Each Start*Preload call starts LoadAssetBundle, tells the matching
 * registered menu items to begin downloading, and starts FakeDownLoadPercent. LoadAssetBundle sets
 * the bundle source, initializes AssetBundleManager and asks SourceManager to preload each fish,
 * whose callbacks raise m_loadCount or m_iSpecialLoadCount. FakeDownLoadPercent polls those
 * counters each frame and pushes a ratio to the menu items until the room's list has fully
 * reported back. Normal and rookie preloads share one start flag, while king_taco has its own.
 */
using AssetBundles;
using EntityLibrary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreloadAssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// 一般魚種與普通BGM的下載倒數
    /// </summary>
    private int m_loadCount = 0;


    /// <summary>
    /// 特別魚種如king_taco的下載倒數
    /// <para>此魚種有自己的背景音樂磁片，所以必須與原本的一般魚種磁片資料分開倒數</para>
    /// </summary>
    private int m_iSpecialLoadCount= 0;


    /// <summary>
    /// 一般魚(Tako與Rookie的下載計數),載入其中一種如普通房間時修改此
    /// </summary>
    [SerializeField]
    private List<string> m_PreloadFish = new List<string>();


    /// <summary>
    /// 小手槍Rookie房間相關資料
    /// </summary>
    [SerializeField]
    private List<string> m_PreLoadRookieFish = new List<string>();


    /// <summary>
    /// 大砲Tako房間相關資料
    /// </summary>
    [SerializeField]
    private List<string> m_PreLoadTakoFish = new List<string>();


    /// <summary>
    /// Room menu items registered through SetRoomMenuItem; every loop below picks items out by
    /// their GameObject name, such as "RookieRoom(Clone)".
    /// </summary>
    private List<FishHunterRoomMenuItem> m_RoomItemList = new List<FishHunterRoomMenuItem>();

    /// <summary>
    /// 房間名稱
    /// </summary>
    private string m_RoomName = string.Empty;


    /// <summary>
    /// VIP預載用Coroutine
    /// </summary>
    private Coroutine m_VipPreload = null;


    [Header("FakeLoading")]
    /// <summary>
    /// 直接模擬loading時間長度,不與實際載入的魚數量有關
    /// </summary>
    [SerializeField]
    private float m_fFakeLoadingTime = 6f;


    /// <summary>
    /// 用來計算模擬讀取魚隻資料所花的時間
    /// </summary>
    private float m_fFakeLoadingTimer = 0;


    /// <summary>
    /// 特殊魚(kingtaco)用來計算模擬讀取魚隻資料所花的時間
    /// </summary>
    private float m_fSpecialFakeLoadingTimer = 0;



    /// <summary>
    /// 產生在mix ratio與max ratio之間用來看起來loading的ratio, 也是loading條向前移動最多的時間
    /// </summary>
    private float m_fFakeLoadingRatio = 0f;


    //最小Ratio
    [SerializeField]
    private float m_fMinRatio = 0.4f;


    //最大Ratio
    [SerializeField]
    private float m_fMaxRatio = 0.8f;


    //Fake 下載百分比Coroutine
    private Coroutine m_FakeDownLoadCoroutine = null;


    //判斷是否開始下載
    private bool m_bIsDownLoadStarted;


    /// <summary>
    /// Start flag for the king_taco preload, kept apart from m_bIsDownLoadStarted so it can still
    /// run after a normal or rookie preload has begun.
    /// </summary>
    private bool m_bIsDownLoadTacoStarted;

    private void OnDestroy()
    {
        // Only when the target scene is the lobby is the SourceManager object destroyed along with
        // this manager; for other target scenes it is left in place.
        if (LoadSceneManager.Instance.TagetStatus == SceneState.Lobby)
        {
            Destroy(JallaNia.SourceManager.Instance.gameObject);
        }
        
        if (m_FakeDownLoadCoroutine != null)
        {
            StopCoroutine(m_FakeDownLoadCoroutine);
            m_FakeDownLoadCoroutine = null;
        }
    }

    /// <summary>
    /// Resets the normal counter, stops the VIP load and progress coroutines, then has
    /// SourceManager drop its preloads before its object and the TableLoader object are destroyed;
    /// tables and AssetBundleManager preload downloads are reset last. The start flags are not
    /// cleared, so later Start*Preload calls on this instance do nothing.
    /// </summary>
    public void DestroyPreload()
    {
        m_loadCount = 0;

        if (null != m_VipPreload)
        {
            StopCoroutine(m_VipPreload);
            m_VipPreload = null;
        }


        if (null != m_FakeDownLoadCoroutine)
        {
            StopCoroutine(m_FakeDownLoadCoroutine);
            m_FakeDownLoadCoroutine = null;
        }


        JallaNia.SourceManager.Instance.DestroyPreload();

        if (TableLoader.Instance != null)
        {
            Destroy(TableLoader.Instance.gameObject);
        }

        if (JallaNia.SourceManager.Instance != null)
        {
            Destroy(JallaNia.SourceManager.Instance.gameObject);
        }



        TableManager.Reset();

        AssetBundleManager.DestroyPreloadDownload();
    }


    /// <summary>
    /// Duplicate registrations are ignored, so each item gets at most one StartDownLoad and one
    /// rate update per frame from the loops below.
    /// </summary>
    public void SetRoomMenuItem(FishHunterRoomMenuItem item)
    {
        if (m_RoomItemList.Contains(item) == false)
        {
            m_RoomItemList.Add(item);
        }
    }


    /// <summary>
    /// Normal and VIP preload; the handle kept in m_VipPreload lets DestroyPreload stop the loader
    /// coroutine.
    /// </summary>
    public void StartPreload()
    {
        if (m_bIsDownLoadStarted == false)
        {
            m_loadCount = 0;
            // LoadAssetBundle runs up to its first yield inside this call, so m_RoomName is
            // already set when FakeDownLoadPercent starts below and chooses its branch.
            m_VipPreload = StartCoroutine(LoadAssetBundle());

            if (m_RoomItemList != null && m_RoomItemList.Count > 0)
            {
                for (int i = 0; i < m_RoomItemList.Count; i++)
                {
                    if (m_RoomItemList[i].name == "NormalRoom(Clone)" || m_RoomItemList[i].name == "VipRoom(Clone)")
                    {
                        m_RoomItemList[i].StartDownLoad();
                    }
                }
            }

            m_FakeDownLoadCoroutine = StartCoroutine(FakeDownLoadPercent());

            m_bIsDownLoadStarted = true;
        }
    }

    /// <summary>
    /// 小手槍Rookie房間預下載
    /// </summary>
    public void StartRookiePreload()
    {
        // Shares m_bIsDownLoadStarted with StartPreload, so only the first of the two to be called
        // takes effect.
        if (m_bIsDownLoadStarted == false)
        {
            m_loadCount = 0;
            StartCoroutine(LoadAssetBundle("rookie"));

            if (m_RoomItemList != null && m_RoomItemList.Count > 0)
            {
                for (int i = 0; i < m_RoomItemList.Count; i++)
                {
                    if (m_RoomItemList[i].name == "RookieRoom(Clone)")
                    {
                        m_RoomItemList[i].StartDownLoad();
                    }
                }
            }

            m_FakeDownLoadCoroutine = StartCoroutine(FakeDownLoadPercent());
            m_bIsDownLoadStarted = true;
        }
    }

    /// <summary>
    /// 大砲Tako房間預下載
    /// </summary>
    public void StartTacoPreload()
    {
        // Uses its own flag and counter, so it can follow a normal or rookie preload; its progress
        // coroutine handle replaces any earlier one in m_FakeDownLoadCoroutine.
        if (!m_bIsDownLoadTacoStarted)
        {
            m_iSpecialLoadCount = 0;
            StartCoroutine(LoadAssetBundle("king_taco"));

            if (m_RoomItemList != null && m_RoomItemList.Count > 0)
            {
                for (int i = 0; i < m_RoomItemList.Count; i++)
                {
                    if (m_RoomItemList[i].name == "King_tacoRoom(Clone)")
                    {
                        m_RoomItemList[i].StartDownLoad();
                    }
                }
            }

            m_FakeDownLoadCoroutine = StartCoroutine(FakeDownLoadPercent());
            m_bIsDownLoadTacoStarted = true;
        }
    }

    /// <summary>
    /// 依房間名稱設定AB的來源位置並預載對應的魚種。
    /// </summary>
    private IEnumerator LoadAssetBundle(string RoomName = "")
    {
        // Stored before the first yield; any name other than rookie or king_taco, including the
        // default empty one, is handled as normal/VIP here and in FakeDownLoadPercent.
        m_RoomName = RoomName;
        
        //取得該對應Domain的OceanKing.Data Assetbundle下載位址
        string _sUrl = string.Empty;
        // Only rookie uses a separate bundle source; king_taco and normal/VIP share the main URL.
        if (m_RoomName == "rookie")
        {
            //若為小手槍Rookie房間,則初始要下載的AB用accentUrl
            _sUrl = AstHandler.Instance.GetOceanKingRookieAssetUrl;
        }
        else
        {
            _sUrl = AstHandler.Instance.GetOceanKingAssetUrl;
        }

        //設定AB的來源URL，用來指定Assetbundle下載來源網址
        AssetBundleManager.SetSourceAssetBundleURL(_sUrl);

        

        var initrequest = AssetBundleManager.Initialize();
        // A null request ends the coroutine before any fish preload is requested, so neither
        // counter moves.
        if (initrequest == null)
        {
            yield break;
        }

        // Waits for initialization to finish before any fish preload is requested.
        yield return StartCoroutine(initrequest);

        if (RoomName == "rookie")
        {
            for (int i = 0; i < m_PreLoadRookieFish.Count; i++)
            {
                // Each finished preload calls isLoadendPreload, raising m_loadCount, which the
                // rookie branch of FakeDownLoadPercent compares against this list's size.
                JallaNia.SourceManager.Instance.FishPreLoad(m_PreLoadRookieFish[i], isLoadendPreload, false);               
            }

        }   
        else
        {
            for (int i = 0; i < m_PreloadFish.Count; i++)
            {
                JallaNia.SourceManager.Instance.FishPreLoad(m_PreloadFish[i], isLoadendPreload, false);
            }

            // king_taco also preloads the general list above, but its taco fish report through
            // SpecialPreloadIsLoaded and count only in m_iSpecialLoadCount.
            if (RoomName == "king_taco")
            {
                for (int i = 0; i < m_PreLoadTakoFish.Count; i++)
                {
                    JallaNia.SourceManager.Instance.FishPreLoad(m_PreLoadTakoFish[i], SpecialPreloadIsLoaded, false);
                }
            }
        }
    }


    /// <summary>
    /// 若載入一般魚種與普通背景音樂、Normal場景的
    /// </summary>
    /// <param name="isOK"></param>
    private void isLoadendPreload(bool isOK)
    {
        // Counts every callback whether isOK is true or not, so a failed load still moves the bar
        // toward completion.
        m_loadCount++;
    }


    /// <summary>
    /// 若載入特殊魚種king_Taco、king_Taco場景的
    /// </summary>
    /// <param name="_IsOK"></param>
    private void SpecialPreloadIsLoaded(bool _IsOK)
    {
        // Also counts failed loads, same as isLoadendPreload.
        m_iSpecialLoadCount++;
    }


    /// <summary>
    /// Fake下載百分比動畫
    /// </summary>
    /// <returns></returns>
    private IEnumerator FakeDownLoadPercent()
    {
        // Picks the share r of the bar driven by elapsed time; the rest, 1 - r, follows the loaded
        // count. With r = 0.6, a loading time of 6, a timer of 3 and 2 of 4 fish loaded, the bar
        // shows 0.6*0.5 + 0.4*0.5 = 0.5.
        m_fFakeLoadingRatio = Random.Range(m_fMinRatio, m_fMaxRatio);
        float fRealLoadingRatio = 1.0f - m_fFakeLoadingRatio;

        if (m_RoomName == "rookie")
        {
            m_fFakeLoadingTimer = 0.0f;
            // An empty list skips the loop, so no division by a zero count happens and the bar
            // goes straight to 1.
            while (this.m_loadCount < this.m_PreLoadRookieFish.Count)
            {
                yield return new WaitForEndOfFrame();
                // The timer grows by the fixed time step once per rendered frame, so its pace
                // follows the frame count rather than wall time.
                m_fFakeLoadingTimer += Time.fixedDeltaTime;
                float fRatio = Mathf.Lerp(0.0f, m_fFakeLoadingRatio, Mathf.Clamp01(m_fFakeLoadingTimer / m_fFakeLoadingTime));
                fRatio += Mathf.Lerp(0.0f, fRealLoadingRatio, (float)this.m_loadCount / (float)this.m_PreLoadRookieFish.Count);
                if (m_RoomItemList != null && m_RoomItemList.Count > 0)
                {
                    for (int i = 0; i < m_RoomItemList.Count; i++)
                    {
                        if (m_RoomItemList[i].name == "RookieRoom(Clone)")
                        {
                            m_RoomItemList[i].UpdateDownLoadRate(fRatio);
                        }
                    }
                }
            }

            if (m_RoomItemList != null && m_RoomItemList.Count > 0)
            {
                for (int i = 0; i < m_RoomItemList.Count; i++)
                {
                    if (m_RoomItemList[i].name == "RookieRoom(Clone)")
                    {
                        // Sets the bar to full once all fish reported, since the time share may
                        // not have reached r yet.
                        m_RoomItemList[i].UpdateDownLoadRate(1.0f);
                    }


                }
            }
        }
        else if (m_RoomName == "king_taco")
        {
            m_fSpecialFakeLoadingTimer = 0.0f;
            // Only the taco list's counter is checked; the general fish preloaded alongside are
            // not waited for.
            while (this.m_iSpecialLoadCount < this.m_PreLoadTakoFish.Count)
            {
                yield return new WaitForEndOfFrame();           
                this.m_fSpecialFakeLoadingTimer += Time.fixedDeltaTime;
                float fRatio = Mathf.Lerp(0.0f, m_fFakeLoadingRatio, Mathf.Clamp01(this.m_fSpecialFakeLoadingTimer / m_fFakeLoadingTime));
                fRatio += Mathf.Lerp(0.0f, fRealLoadingRatio, (float)this.m_iSpecialLoadCount / (float)this.m_PreLoadTakoFish.Count);
                if (m_RoomItemList != null && m_RoomItemList.Count > 0)
                {
                    for (int i = 0; i < m_RoomItemList.Count; i++)
                    {
                        if (m_RoomItemList[i].name == "King_tacoRoom(Clone)")
                        {
                            m_RoomItemList[i].UpdateDownLoadRate(fRatio);
                        }
                    }
                }


            }

            if (m_RoomItemList != null && m_RoomItemList.Count > 0)
            {
                for (int i = 0; i < m_RoomItemList.Count; i++)
                {                    
                    if (m_RoomItemList[i].name == "King_tacoRoom(Clone)")
                    {
                        m_RoomItemList[i].UpdateDownLoadRate(1.0f);
                    }
                }
            }
        }
        else
        {
            m_fFakeLoadingTimer = 0.0f;
            // Normal and VIP items receive the same value, as both were started together by
            // StartPreload.
            while (this.m_loadCount < this.m_PreloadFish.Count)
            {
                yield return new WaitForEndOfFrame();
                m_fFakeLoadingTimer += Time.fixedDeltaTime;
                float fRatio = Mathf.Lerp(0.0f, m_fFakeLoadingRatio, Mathf.Clamp01(m_fFakeLoadingTimer / m_fFakeLoadingTime));
                fRatio += Mathf.Lerp(0.0f, fRealLoadingRatio, (float)this.m_loadCount / (float)this.m_PreloadFish.Count);
                if (m_RoomItemList != null && m_RoomItemList.Count > 0)
                {
                    for (int i = 0; i < m_RoomItemList.Count; i++)
                    {     
                        if ((m_RoomItemList[i].name == "NormalRoom(Clone)") || (m_RoomItemList[i].name == "VipRoom(Clone)"))
                        {
                            m_RoomItemList[i].UpdateDownLoadRate(fRatio);
                        }
                    }
                }
            }

            if (m_RoomItemList != null && m_RoomItemList.Count > 0)
            {
                for (int i = 0; i < m_RoomItemList.Count; i++)
                {                    
                    if ((m_RoomItemList[i].name == "NormalRoom(Clone)") || (m_RoomItemList[i].name == "VipRoom(Clone)"))
                    {
                        m_RoomItemList[i].UpdateDownLoadRate(1.0f);
                    }
                }
            }
        }
    }
}
