/*
 * Pops a window open by scaling it from zero to one over 0.25 seconds and shrinks it back before
 * deactivating it; ShowWindow kills running transform tweens first, so a pending close cannot hide
 * the reopened window.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace JallaNia{
    public class UITweenHelper : MonoBehaviour
    {
        public void ShowWindow(){
            gameObject.SetActive(true);
            gameObject.transform.DOKill();
            gameObject.transform.localScale = Vector3.zero;
            gameObject.transform.DOScale(Vector3.one,0.25f).SetEase(Ease.InOutQuad);
        }

        public void CloseWindow(){
            gameObject.transform.DOScale(Vector3.zero,0.25f).SetEase(Ease.InOutQuad).OnComplete(()=>{
                gameObject.SetActive(false);
            });
        }
    }
}
