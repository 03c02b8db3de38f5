/*
 * Represents one info-board page, typed by PageTypeList, which shows or hides itself by activating
 * its GameObject and raising optional events. Init hides every page except the first sibling. On
 * an odds page, SetOdds fills each child UGUI_GameInfoOddBox with text built from an int odds
 * array. The key comes from the box's OddIndex, or from 10 plus the box's position when that is
 * -1. The float SetOdds overload is virtual and empty here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace QUAVATO
{
    public class UGUI_GameInfoPage : MonoBehaviour
    {
        public enum PageTypeList 
        {
            Symbol = 0,
            FreeGame,
            ODDS,
            Lines,
            Special,
        }

        public Action Event_ShowPage;
        public Action Event_HidePage;

        public PageTypeList PageType;

        public void Init() 
        {
            // Sibling index 0 is left as it is, and every later page is hidden.
            if (transform.GetSiblingIndex() > 0)
            {
                Hide();
            }
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);

            if (Event_ShowPage != null)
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

        public virtual void SetOdds(Dictionary<int, float[]> _oddsDic)
        {

        }

        public virtual void SetOdds(Dictionary<int, int[]> OddsDic)
        {
            SetOddsTable(OddsDic);
        }

        protected void SetOddsTable(Dictionary<int, int[]> OddsDic)
        {
            // Nothing happens unless this page is typed ODDS and a table is given.
            if (PageType != PageTypeList.ODDS)
            {
                return;
            }

            if (OddsDic == null)
            {
                return;
            }


            // Called without includeInactive, so boxes under inactive objects are skipped.
            UGUI_GameInfoOddBox[] boxes = GetComponentsInChildren<UGUI_GameInfoOddBox>();

            int boxCount = boxes.Length;
            for (int i = 0; i < boxCount; i++)
            {
                UGUI_GameInfoOddBox box = boxes[i];
                string labelStr = string.Empty;
                if (box.OddIndex > -1)
                {
                    labelStr = ConvertOddsAryToString(OddsDic[box.OddIndex]);
                }
                else
                {
                    // Boxes without an OddIndex map to keys 10, 11, 12 and so on by their order; a
                    // missing key throws.
                    labelStr = ConvertOddsAryToString(OddsDic[10 + i]);
                }

                box.SetValue(labelStr);
            }
        }

        /// <summary>
        /// Has no page-type or null check, and each box shows only the last element of its array.
        /// </summary>
        protected void SetAllSameOddsTable(Dictionary<int, int[]> OddsDic)
        {
            UGUI_GameInfoOddBox[] boxes = GetComponentsInChildren<UGUI_GameInfoOddBox>();

            int boxCount = boxes.Length;
            for (int i = 0; i < boxCount; i++)
            {
                UGUI_GameInfoOddBox box = boxes[i];
                string labelStr = string.Empty;
                if (box.OddIndex > -1)
                {
                    labelStr = ConvertOddsAryToStringOnlyAllSame(OddsDic[box.OddIndex]);
                }
                else
                {
                    labelStr = ConvertOddsAryToStringOnlyAllSame(OddsDic[10 + i]);
                }

                box.SetValue(labelStr);
            }
        }


        private string ConvertOddsAryToString(int[] OddsAry)
        {
            string returnStr = string.Empty;
            int OddsCount = OddsAry.Length;

            // Walks from the last element down, so higher counts come first, and each positive
            // entry j prints as (j+1).value. A newline follows only when the next lower entry is
            // also positive. Example: {0, 0, 5, 20, 100} gives "5.100\n4.20\n3.5".
            for (int j = OddsCount - 1; j >= 0; j--)
            {
                int ConNum = OddsAry[j];
                if (ConNum > 0)
                {
                    returnStr += string.Empty + (j + 1) + "." + ConNum;
                    if (j > 0 && (j - 1) >= 0 && OddsAry[j - 1] > 0)
                    {
                        returnStr += "\n";
                    }
                }
            }
            return returnStr;
        }

        private string ConvertOddsAryToStringOnlyAllSame(int[] OddsAry)
        {
            string returnStr = string.Empty;
            int OddsCount = OddsAry.Length;

            // Uses only the last element: {0, 0, 50} gives "X 50", a value of zero or less gives
            // an empty string, and an empty array throws.
            int ConNum = OddsAry[OddsCount-1];

            if (ConNum > 0)
            {
                returnStr += "X " + ConNum;
            }

            return returnStr;
        }

    }

}
