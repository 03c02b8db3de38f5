/*
 * Shows a level number in a label on the same object and reads it back. The most recently started
 * instance is exposed through a static field. The label is looked up lazily on first use, so both
 * accessors work even before Start runs.
 */
using UnityEngine;

public class LvNumCtrl : MonoBehaviour {

	private UILabel LvNumLabel;

	public UISprite LvStarSp;
    public static LvNumCtrl Instance = null;


    void Start() 
	{
        Instance = this;
    }

    //設定數字
    public void SetLvNum(int iLv)
    {
        if (LvNumLabel == null)
        {
            LvNumLabel = GetComponent<UILabel>();
        }

        LvNumLabel.text = iLv.ToString();
    }

    //取得數字
    public int GetLvNum()
    {
        if (LvNumLabel == null)
        {
            LvNumLabel = GetComponent<UILabel>();
        }

        // The number is parsed from the label text, so text that is not an integer makes
        // Convert.ToInt32 throw.
        return System.Convert.ToInt32(LvNumLabel.text);
    }

    //調整新增位置
    void AdjustmentPostion()
    {
        // Text of two or more characters hides the star sprite, and a single character shows it.
        // Four-character text also rescales the whole object, and that scale is never restored for
        // shorter text.
        if (LvNumLabel.text.Length >= 2)
        {
            LvStarSp.enabled = false;
        }
        else
        {
            LvStarSp.enabled = true;
        }

        if (LvNumLabel.text.Length <= 2)
        {
            if (LvNumLabel.text == "1" || LvNumLabel.text == "4")
            {
                gameObject.transform.localPosition = new Vector3(94, 288, gameObject.transform.localPosition.z);
            }
            else
            {
                gameObject.transform.localPosition = new Vector3(97, 288, gameObject.transform.localPosition.z);
            }
        }
        else if (LvNumLabel.text.Length == 3)
        {
            gameObject.transform.localPosition = new Vector3(107, 288, gameObject.transform.localPosition.z);
        }
        else if (LvNumLabel.text.Length == 4) //增加为4位数的数，减小数字，及移动位置
        {
            gameObject.transform.localPosition = new Vector3(114, 288, gameObject.transform.localPosition.z);
            gameObject.transform.localScale = new Vector3(35, 50, 1);
        }
    }
}
