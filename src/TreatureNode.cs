/*
 * One reward node's widgets and sale data. A click plays a short scale bounce on whichever of the
 * buy or collect button is visible, passes the node to TreatureMapCtrl.SendGetOrBuy and disables
 * the collider so it cannot be clicked again.
 */
using UnityEngine;
using DG.Tweening;

public class TreatureNode : MonoBehaviour
{
    public int stage_id;
    /// <summary>
    /// Chooses the free-reward command instead of a store purchase.
    /// </summary>
    public bool Free = false;
    /// <summary>
    /// Marks the last node. Finishing it greys the node out instead of refetching the map.
    /// </summary>
    public bool isEndNode = false;
    public UISprite TreatureImg;
    public UISprite BuyBtn;
    public UISprite CollectBtn;
    public GameObject OK;
    public GameObject VPBg;
    public UILabel CoinLabel;
    public UILabel BuyPriceLabel;
    public UILabel VPLabel;
    public UILabel CollectLabel;
    public BoxCollider Collider;
    public GameObject CurrentTag;
    public GameObject FreeTag;

    public ProductInfo Product = null;
    public string product_id = string.Empty;
    public string pay_id = string.Empty;
    public float price = 0;
    public int vip_point = 0;
    public string map_id = string.Empty;
    public string campaign_id = string.Empty;
    public double coin = 0;

    void OnClick()
    {
        if (BuyBtn.gameObject.activeInHierarchy)
        {
            BuyBtn.gameObject.transform.localScale = Vector3.one * 0.8f;
            BuyBtn.gameObject.transform.DOScale(Vector3.one, 0.2f);
        }
        else 
        {
            CollectBtn.gameObject.transform.localScale = Vector3.one * 0.8f;
            CollectBtn.gameObject.transform.DOScale(Vector3.one, 0.2f);
        }

        TreatureMapCtrl.Instance.SendGetOrBuy(this);
        Collider.enabled = false;
    }
   
}
