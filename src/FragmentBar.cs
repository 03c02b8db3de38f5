/*
 * Shows owned fragments against the needed count as a filled bar and label, and tells listeners
 * whether enough are owned.
 */
using UnityEngine;

public class FragmentBar : MonoBehaviour {

    public static System.Action<bool> OnFragmentEnough;

    [SerializeField]
    private UISprite Bar;

    [SerializeField]
    private UILabel BarLabel;

    public void SetBarProgress(int selfVal, int NeedVal)
    {
        // Example: 7 of 10 fills 0.7, shows "7 / 10" in red, and raises false.
        Bar.fillAmount = (float)selfVal / (float)NeedVal;
        BarLabel.text = selfVal.ToString("N0") + " / " + NeedVal.ToString("N0");
        BarLabel.color = (selfVal >= NeedVal) ? Color.white : Color.red;

        if (OnFragmentEnough != null) 
        {
            OnFragmentEnough((selfVal >= NeedVal));
        }
    }
}
