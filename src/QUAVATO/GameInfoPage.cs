/*
 * A help page that shows and hides itself and raises Event_ShowPage or Event_HidePage. On an ODDS
 * page it fills its GameInfoOddBox children with text built from an odds dictionary. Each box
 * reads the array under its OddIndex, or under 10 plus its position when OddIndex is -1. Arrays
 * become lines of "count.odds", listed from the highest count down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class GameInfoPage : MonoBehaviour
    {
        public enum PageTypeList
        {
            Symbol,
            FreeGame,
            ODDS,
            Lines,
            Special
        }

        public Action Event_ShowPage;

        public Action Event_HidePage;


        public PageTypeList PageType;

        public void Init()
        {
            // Every page except the first sibling starts hidden.
            if (transform.GetSiblingIndex() > 0)
            {
                Hide();
            }
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);

            if(Event_ShowPage != null)
            {
                Event_ShowPage();
            }
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);

            if (Event_HidePage != null)
            {
                Event_HidePage();
            }
        }

        /// <summary>
        /// Overridable; the base version fills the table only on ODDS pages with a non-null
        /// dictionary.
        /// </summary>
        public virtual void SetOdds(Dictionary<int, int[]> OddsDic)
        {
            SetOddsTable(OddsDic);
        }

        protected void SetOddsTable(Dictionary<int, int[]> OddsDic)
        {
            if (PageType != PageTypeList.ODDS)
                return;

            if (OddsDic == null)
                return;

            GameInfoOddBox[] AllOddBoxs = GetComponentsInChildren<GameInfoOddBox>(true);
            int MaxCount = AllOddBoxs.Length;

            for (int i = 0; i < MaxCount; i++)
            {
                var OddBox = AllOddBoxs[i];
                string Content = string.Empty;

                // Example: a box with OddIndex -1 at position 2 reads key 12. A missing key throws
                // KeyNotFoundException.
                if (OddBox.OddIndex > -1)
                {
                    Content = ConvertOddsAryToString(OddsDic[OddBox.OddIndex]);
                }
                else
                {
                    Content = ConvertOddsAryToString(OddsDic[10 + i]);
                }

                OddBox.SetValue(Content);
            }
        }
        /// <summary>
        /// Unlike SetOddsTable, this collects only active boxes and checks neither the page type
        /// nor a null dictionary. Positions, and so the 10+i keys, count active boxes only.
        /// </summary>
        protected void SetAllSameOddsTable(Dictionary<int, int[]> OddsDic)
        {
            GameInfoOddBox[] AllOddBoxs = GetComponentsInChildren<GameInfoOddBox>();
            int MaxCount = AllOddBoxs.Length;

            for (int i = 0; i < MaxCount; i++)
            {
                var OddBox = AllOddBoxs[i];
                string Content = string.Empty;

                if (OddBox.OddIndex > -1)
                {
                    Content = ConvertOddsAryToStringOnlyAllSame(OddsDic[OddBox.OddIndex]);
                }
                else
                {
                    Content = ConvertOddsAryToStringOnlyAllSame(OddsDic[10 + i]);
                }

                OddBox.SetValue(Content);
            }
        }


        string ConvertOddsAryToString(int[] OddsAry)
        {
            string Content = string.Empty;

            int Max = OddsAry.Length;

            // Example: [0, 0, 5, 20, 100] gives "5.100\n4.20\n3.5". Entries are numbered from 1
            // and listed from the last down, with zeros skipped.
            for (int i = Max - 1; i >= 0; i--)
            {
                int Num = OddsAry[i];
                if (Num > 0)
                {
                    Content += string.Empty + (i + 1) + "." + Num;

                    //Line Break
                    if (i > 0 && (i - 1) >= 0 && OddsAry[i - 1] > 0)
                    {
                        Content += "\n";
                    }
                }
            }

            return Content;
        }

        string ConvertOddsAryToStringOnlyAllSame(int[] OddsAry)
        {
            string Content = string.Empty;

            int Max = OddsAry.Length;

            // Only the last element is used: a last value of 100 gives "X 100", and 0 or less
            // gives an empty string.
            int Num = OddsAry[Max - 1];

            if(Num > 0)
            {
                Content = Content + "X " + Num;
            }

            return Content;
        }
    }
}
