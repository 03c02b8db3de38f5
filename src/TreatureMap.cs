/*
 * Fills a fixed pool of map node views from server stage data. SetMapStageID must run first,
 * because SetNodeData copies the map and campaign ids into each node and compares each index with
 * the current stage. Earlier stages show as done, the current stage is enabled and highlighted,
 * and later stages stay grey and cannot be tapped. Clear hides every node.
 */
using System;
using FishCore;
using UnityEngine;

public class TreatureMap : MonoBehaviour
{
	[SerializeField]
	private TreatureNode[] m_Nodes;
	public UITexture m_BGTexture;
	private string[] TreatureImgs = new string[]
	{
		"TreasureMap_CoinBag_01",
		"TreasureMap_CoinBag_02",
		"TreasureMap_CoinBag_03",
		"TreasureMap_CoinBag_04",
		"TreasureMap_CoinBag_05"
	};

	//map_id:string / 寶藏地圖的Id
	private string m_Map_id = string.Empty;

	//campaign_id:string / 服務器生成活動的id
	private string m_Campaign_id = string.Empty;
	//stage_id:int / 關卡id
	private int m_MapStage_id;

	//map_length:int / 地圖的長度
	private int m_MapLenght;
	public void SetMapStageID(int id, string map_id, string campaign_id, int map_Length)
	{
		m_MapStage_id = id;
		m_Map_id = map_id;
		m_Campaign_id = campaign_id;
		m_MapLenght = map_Length;
	}

	public void SetNodeData(int index, JSON data)
	{
		// Indices wrap onto the pool. With 5 nodes, index 7 writes into node 2 and overwrites
		// whatever index 2 put there.
		int nodeIndex = index % m_Nodes.Length;

		// The icon_index from the data selects one of the five sprite names, so it must lie in
		// 0..4.
		TreatureNode node = m_Nodes[nodeIndex];
		//icon_index:int / 關卡頭像的編號
		node.TreatureImg.spriteName = TreatureImgs[data.ToInt("icon_index")];
		//coin:double / 關卡中可以獲得的金幣量
		node.coin = data.ToDouble("coin");
		node.CoinLabel.text = node.coin.ToString("N0");
		//price:string / 關卡購買需要的金額
		node.BuyPriceLabel.text = data.ToString("price") + " " + data.ToString("currency_id");
		//stage_id:int / 關卡id
		node.stage_id = index;

		//product_id:string / 關卡的product_id

		node.product_id = data.ToString("product_id");
		//pay_id:string / 關卡的pay_id
		node.pay_id = data.ToString("pay_id");
		//map_id:string / 寶藏地圖的Id
		node.map_id = m_Map_id;
		//campaign_id:string / 服務器生成活動的id
		node.campaign_id = m_Campaign_id;

		//is_free:boolean / 關卡是否可以領取免費的partner金幣
		bool free = data.ToBoolean("is_free");

		node.BuyBtn.gameObject.SetActive(!free);
		node.CollectBtn.gameObject.SetActive(free);

		node.Free = free;
		// True for the last stage; for example, with a map length of 10 that is index 9.
		node.isEndNode = index + 1 == m_MapLenght ? true : false;

		if (!free)
		{
			node.FreeTag.SetActive(false);
			//關卡是產品時的產品訊息 
			node.Product = new ProductInfo(data.ToString("flash_sale_id"),
											data.ToString("pay_id"),
											data.ToString("product_id"),
											ProductInfo.EventKind.treasure_map_sale,
											data.ToString("currency_id"),
											data.ToDouble("price"));
		}
		else
		{
			node.FreeTag.SetActive(true);
		}
		// Every node starts grey and inert, and only the current stage is re-enabled below.
		node.BuyBtn.color = Color.gray;
		node.CollectBtn.color = Color.gray;
		node.BuyPriceLabel.color = Color.gray;
		node.CollectLabel.color = Color.gray;
		node.Collider.enabled = false;
		node.VPLabel.gameObject.SetActive(false);
		node.VPBg.SetActive(false);
		node.CurrentTag.SetActive(false);

		// The comparison uses the raw index, not the wrapped pool slot.
		if (node.stage_id < m_MapStage_id)
		{
			node.OK.SetActive(true);
			node.FreeTag.SetActive(false);
		}
		else 
		{
			if (node.stage_id == m_MapStage_id)
			{
				node.BuyBtn.color = Color.white;
				node.CollectBtn.color = Color.white;
				node.BuyPriceLabel.color = Color.white;
				node.CollectLabel.color = Color.white;
				node.Collider.enabled = true;
				// The VP requirement is shown only on a paid current stage.
				if (!free)
				{
					//vip_point:int / 需要哪一個VP層級才可以購買關卡
					node.VPLabel.text = "VP" + data.ToInt("vip_point");
					node.VPLabel.gameObject.SetActive(true);
					node.VPBg.SetActive(true);
				}
				else
				{
					node.FreeTag.SetActive(false);
				}
				node.CurrentTag.SetActive(true);
			}
			node.OK.SetActive(false);
		}

		node.gameObject.SetActive(true);
	}

	public void SetDepth(int _iLowDepth)
	{
		// Subtracts from the existing depth, so repeated calls accumulate.
		m_BGTexture.depth -= _iLowDepth;
	}

	public void Clear()
	{
		for(int i=0;i<m_Nodes.Length;i++)
		{
			m_Nodes[i].gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		// The background texture is destroyed together with the map.
		UnityEngine.Object.Destroy(m_BGTexture.mainTexture);
	}
}
