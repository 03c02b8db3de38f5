/*
 * Holds one odds cell's label. Awake zeroes BoxID and falls back to the first child Text when none
 * is assigned, and SetValue writes the text. An OddIndex of -1 lets the owning page pick the odds
 * key by the box's position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class UGUI_GameInfoOddBox : MonoBehaviour
    {
        public Text ValueLabel;
        [System.NonSerialized]
        public int BoxID;

        public int OddIndex = -1;

        private void Awake()
        {
            BoxID = 0;
            if (ValueLabel == null)
            {
                ValueLabel = GetComponentInChildren<Text>();
            }
        }

        public virtual void SetValue(string Text)
        {
            ValueLabel.text = Text;
        }
    }

}
