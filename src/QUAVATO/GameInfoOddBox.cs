/*
 * One cell of an odds table, whose label text GameInfoPage sets. OddIndex selects the odds key,
 * and -1 means the key comes from the box's position.
 */
using System;
using UnityEngine;

namespace QUAVATO
{
    public class GameInfoOddBox : MonoBehaviour
    {
        public UILabel ValueLabel;

        [NonSerialized]
        public int BoxID;

        public int OddIndex = -1;

        private void Awake()
        {
            BoxID = 0;
            if (ValueLabel == null)
                ValueLabel = GetComponentInChildren<UILabel>();
        }

        public void SetValue(string Text)
        {
            ValueLabel.text = Text;
        }
    }
}
