/*
 * When OnSubmit runs on an object active in the hierarchy, passes that object to GameObjectEvent
 * once and then clears its listeners; on an inactive object nothing happens.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JallaNia
{
    public class CoinNumEventTrigger : MonoBehaviour
    {
        public GameObejectUnityEvent GameObjectEvent;

        void OnSubmit()
        {
            //如果有事件並且這個物件有效
            if (GameObjectEvent != null && this.gameObject.activeInHierarchy)
            {
                GameObjectEvent.Invoke(this.gameObject);

                //清除所有監聽 因為在前端怎末設定的時候都會顯示有 事件成員個數 一次把它列完
                GameObjectEvent.RemoveAllListeners();
            }
        }
    }
}
