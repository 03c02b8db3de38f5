/*
 * Shows a timed speech bubble over a fish. TriggerPlay fills the dialog table, turns the fish kind
 * (with "_Hit" added when hit) into a localized string, sizes the label and background, then
 * starts the Process coroutine. Process keeps the box hidden for the start delay. Each frame it
 * then overlays the box on the fish's world position plus a per-kind offset, until the duration
 * runs out or the fish is killed, and destroys the box. Destruction raises the static
 * OnDestoryDialogBox event with the target fish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using OceanKing;
using UnitySteer2D.Behaviors;

public class DialogBox : MonoBehaviour
{
    public UILabel m_Text;
    public UISprite m_Background;
    private GameObject m_target_go = null;
    private int m_fishType;
    private float m_duration = 0;
    private float m_start_show_time = 0;
    private Camera m_WorldCam;
    private Camera m_UiCam;

    /// <summary>
    /// Padding in pixels added around the label to size the background, and the label width beyond
    /// which text is wrapped instead of widened.
    /// </summary>
    private int PADDING_HEIGHT = 65;
    private int PADDING_WIDTH = 50;
    private int MAX_WIDTH = 450;
    private string DEFAULT_STRING = string.Empty;
   

    /// <summary>
    /// Maps a dialog key to candidate localization keys; PickRandomDialog picks one at random, so
    /// an array with several strings gives that kind varied lines.
    /// </summary>
    private Dictionary<string, string[]> m_dialogContainer = new Dictionary<string, string[]>();

    public delegate void DestoryAction(GameObject _fishGO);

    public static event DestoryAction OnDestoryDialogBox;

    public struct _dialogInfo
    {
        public string name;
        public float bias_x;
        public float bias_y;

        public _dialogInfo(string _name, float _bias_x, float _bias_y)
        {
            name = _name;
            bias_x = _bias_x;
            bias_y = _bias_y;
        }
    }

    /// <summary>
    /// Indexed directly by fish kind. The name forms the dialog key, and bias_x/bias_y are added to
    /// the overlaid local position every frame in Process; for example, kind 16 shifts the bubble
    /// 120 right and 60 up from the fish.
    /// </summary>
    public static _dialogInfo[] dialogInfo = new _dialogInfo[]
    {
        new _dialogInfo("Gurnard" ,36, 50),         //0:小魚
        new _dialogInfo("Nemo" ,16, 56),            //1:小魚
        new _dialogInfo("Butterfly" ,16, 56),       //2:小魚
        new _dialogInfo("Puffer" ,46, 65),          //3:一般魚
        new _dialogInfo("SeaSnail" ,46, 65),        //4:一般魚
        new _dialogInfo("FlatFish" ,42, 70),        //5:一般魚
        new _dialogInfo("Lobster" ,57, 65),         //6:一般魚
        new _dialogInfo("SailFish" ,57, 65),        //7:一般魚
        new _dialogInfo("Octopus" ,57, 65),         //8:一般魚
        new _dialogInfo("AnglerFish" ,57, 65),      //9:一般魚
        new _dialogInfo("SeaTurtle" ,57, 65),       //10:一般魚
        new _dialogInfo("SawtoothShark" ,57, 65),   //11:一般魚
        new _dialogInfo("MantaRay" ,57, 65),        //12:一般魚
        new _dialogInfo("GiantNemo" ,80, 60),      //13:大魚
        new _dialogInfo("GiantButterfly" ,80, 60),  //14:大魚
        new _dialogInfo("GiantPufferFish" ,80, 60), //15:大魚
        new _dialogInfo("Shark" ,120, 60),          //16:大魚
        new _dialogInfo("GoldenShark" ,120, 60),    //17:大魚
        new _dialogInfo("GoldenKiller" ,120, 60),   //18:大魚
        new _dialogInfo("Dragon" ,0, 0),            //19:

        new _dialogInfo("Crocodile" ,0, 0),         //20:

        new _dialogInfo("BombCrab" ,80, 60),         //21:
        new _dialogInfo("LaserCrab," ,80, 60),         //22:
        new _dialogInfo("DrillCrab" ,80, 60),         //23:

    };

    /// <summary>
    /// Keys go in through Dictionary.Add, which throws on an existing key, so this must run only
    /// once per DialogBox; TriggerPlay makes that single call.
    /// </summary>
    public void InitialData()
    {
        List<string> list = new List<string>();
        m_dialogContainer.Add("SeaTurtle", new string[] { "SeaTurtle" });
        m_dialogContainer.Add("SawtoothShark", new string[] { "SawtoothShark"});
        m_dialogContainer.Add("MantaRay", new string[] { "MantaRay"});
        m_dialogContainer.Add("GiantNemo", new string[] { "GiantNemo" });
        m_dialogContainer.Add("GiantButterfly", new string[] { "GiantButterfly" });
        m_dialogContainer.Add("GiantPufferFish", new string[] { "GiantPufferFish" });
        m_dialogContainer.Add("Shark", new string[] { "Shark" });
        m_dialogContainer.Add("GoldenShark", new string[] { "GoldenShark" });
        m_dialogContainer.Add("GoldenKiller", new string[] { "GoldenKiller" });
        m_dialogContainer.Add("SeaTurtle_Hit", new string[] { "SeaTurtle_Hit" });
        m_dialogContainer.Add("SawtoothShark_Hit", new string[] { "SawtoothShark_Hit"});
        m_dialogContainer.Add("MantaRay_Hit", new string[] { "MantaRay_Hit" });
        m_dialogContainer.Add("GiantNemo_Hit", new string[] { "GiantNemo_Hit" });
        m_dialogContainer.Add("GiantButterfly_Hit", new string[] { "GiantButterfly_Hit" });
        m_dialogContainer.Add("GiantPufferFish_Hit", new string[] { "GiantPufferFish_Hit" });
        m_dialogContainer.Add("Shark_Hit", new string[] { "Shark_Hit" });
        m_dialogContainer.Add("GoldenShark_Hit", new string[] { "GoldenShark_Hit" });
        m_dialogContainer.Add("GoldenKiller_Hit", new string[] { "GoldenKiller_Hit" });
       
    }

    public void TriggerPlay(GameObject _target_go, Camera _WorldCam, Camera _UiCam, int _fishKind, float _duration, float _start_time, bool is_hit)
    {
        InitialData();
        m_WorldCam = _WorldCam;
        m_UiCam = _UiCam;
        m_fishType = _fishKind;
        m_target_go = _target_go;
        m_duration = _duration;
        m_start_show_time = _start_time;
        // _fishKind must lie in 0..23 because dialogInfo is indexed without a check; kind 16 with
        // is_hit gives the key "Shark_Hit".
        string _kindName = dialogInfo[_fishKind].name;
        if (is_hit)
        {
            _kindName = _kindName + "_Hit";
        }
        // Kinds with no container entry, such as index 0, come back as an empty key here.
        _kindName = PickRandomDialog(_kindName);
        string _text = OceanKingMultLang.Instance.GetMultLangStr(_kindName);
        // With no text the box removes itself before anything is shown; OnDestroy still raises the
        // event, since m_target_go is already set.
        if(_text == string.Empty)
        {
            Destroy(this.gameObject);
            return;
        }
        ApplyText(_text);
        StartCoroutine(Process());
    }

    /// <summary>
    /// Uniform pick: Random.Range with int bounds excludes the upper bound, so an array of length 3
    /// gives index 0, 1 or 2.
    /// </summary>
    private string PickRandomDialog(string _kindName)
    {
        if(m_dialogContainer.ContainsKey(_kindName))
        {
            int length = m_dialogContainer[_kindName].Length;
            int randomIndex = UnityEngine.Random.Range(0, length);
            return m_dialogContainer[_kindName][randomIndex];
        }

        return string.Empty;
    }

    public IEnumerator Process()
    {
        // Alpha starts at zero so nothing is visible during the m_start_show_time delay, even
        // though the text and background are already sized.
        SetVisible(false);
        yield return new WaitForSeconds(m_start_show_time);
        SetVisible(true);
        GetComponent<Animator>().SetBool("isPopUp", true);
        float _count_down = 0f;
        // One pass per frame; _count_down grows by the frame time after each yield, so with
        // m_duration 3 the pop-down flag is set once _count_down passes 2.5.
        while (_count_down <= m_duration)
        {
            // Recomputed every frame so the bubble follows a moving fish, with the per-kind offset
            // applied after each overlay.
            NGUIMath.OverlayPosition(this.transform, m_target_go.transform.position, this.m_WorldCam, this.m_UiCam);
            float _biasX = dialogInfo[m_fishType].bias_x;
            float _biasY = dialogInfo[m_fishType].bias_y;
            this.transform.localPosition = new Vector3(this.transform.localPosition.x + _biasX, this.transform.localPosition.y + _biasY, 0);
            this.transform.localScale = new Vector3(1, 1);
            if (_count_down > (m_duration - 0.5f))
            {
                GetComponent<Animator>().SetBool("isPopUp", false);
            }
            // A killed fish ends the loop early, so the bubble goes away with the fish instead of
            // waiting out the duration.
            if (m_target_go.GetComponent<Fish2D>().isKilled)
            {
     
                break;
            }
            yield return 0;
            _count_down += Time.deltaTime;
        }
        
        StopCoroutine(Process());
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Runs on every destruction path (empty text, end of duration, killed fish) and passes the
    /// fish the box was attached to; if TriggerPlay never ran, that is null.
    /// </summary>
    public void OnDestroy()
    {
        if(OnDestoryDialogBox != null)
        {
            OnDestoryDialogBox(m_target_go);
        }
    }

    /// <summary>
    /// Waits until the end of the frame so the background is sized only after the label has applied
    /// its new fixed width and grown height.
    /// </summary>
    public IEnumerator OnUpdateLable()
    {
        yield return new WaitForEndOfFrame();
        ApplyBackground();
    }

    public void ApplyText(string _text)
    {
        m_Text.text = _text;
        int _width = m_Text.width;
        int _height = m_Text.height;
        
        // Wide text gets its width fixed at MAX_WIDTH and grows in height instead; letter spacing
        // is 1 for English and 3 for other languages.
        if (_width > MAX_WIDTH)
        {
            if(OceanKingGameData.MultLang == OC_MultLang.English) 
            m_Text.spacingX = 1;
            else
            m_Text.spacingX = 3;
            m_Text.overflowMethod = UILabel.Overflow.ResizeHeight;
            m_Text.width = MAX_WIDTH;
            StartCoroutine(OnUpdateLable());
        }
        else
        {
            this.ApplyBackground();
        }
    }

    /// <summary>
    /// Example: a 300 by 40 label gives a 350 by 105 background.
    /// </summary>
    public void ApplyBackground()
    {
        this.m_Background.width = m_Text.width + PADDING_WIDTH;
        this.m_Background.height = m_Text.height + PADDING_HEIGHT;
    }

    /// <summary>
    /// Changes only the alpha of the first UILabel and UISprite found in the children, and keeps
    /// their RGB.
    /// </summary>
    private void SetVisible(bool isVisible)
    {
        Color labelColor = this.GetComponentInChildren<UILabel>().color;
        Color spriteColor = this.GetComponentInChildren<UISprite>().color;
        float alpha = 1f;

        if (!isVisible)
        {
            alpha = 0f;
        }
        this.GetComponentInChildren<UILabel>().color = new Color(labelColor.r, labelColor.g, labelColor.b, alpha);
        this.GetComponentInChildren<UISprite>().color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, alpha);
    }
}
