/*
 * Holds scene references to the normal and pick-card award presenters.
 */
using DG.Tweening;
using Monopoly.UI;
using UnityEngine;

namespace Monopoly.ShowAward
{
    public class ShowAwardCtrl : MonoBehaviour
    {

        public NormalAward m_NormalAward;
        public PickCardAward m_PickCardAward;
    }
}
