/*
 * Keeps a list of order strings in PlayerPrefs under one key, stored as a single string joined
 * with '&'. Every change reloads the whole list, edits it and writes it back through saveOrder,
 * which reports to a DataHandler callback with the action type, a status, a message and the
 * affected order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrderStore {

    /// <summary>
    /// The status starts at -1, becomes 0 after a completed save, and is 1 when an add or delete is
    /// refused.
    /// </summary>
    public delegate void DataHandler(string type, int status, string message, string sOrderData);
    private string m_sStoreKey = string.Empty;
    /// <summary>
    /// Zero means there is no limit on the number of stored orders.
    /// </summary>
    private int logDataLimit;

    public OrderStore(string sStoreKey, int dataLimit = 0){
        m_sStoreKey = sStoreKey;
        logDataLimit = dataLimit;
    }

    /// <summary>
    /// Never returns null: a missing or empty key gives an empty list.
    /// </summary>
    public List<string> initArkOrderList()
    {
        List<string> listOrder = loadOrder();
        if (listOrder == null)
        {
            listOrder = new List<string>();
        }

        return listOrder;
    }

    /// <summary>
    /// True when the key holds a non-empty string, which loadOrder would split into at least one
    /// entry.
    /// </summary>
    public bool haveOrderStore()
    {
        string sOrderData = PlayerPrefs.GetString(m_sStoreKey);
        if (!string.IsNullOrEmpty(sOrderData))
        {
            return true;
        }
        return false;
    }
 
    public void addOrder(DataHandler callbackFun, string sOrderData)
    {
        string sType = "add";
        int iStatus = -1;
        string sMsg = string.Empty;

        List<string> orderList = initArkOrderList();
        // Example: with a limit of 3 and 3 stored orders, the add is refused with status 1 and
        // nothing is written.
        if (logDataLimit != 0)
        {
            if (orderList.Count >= logDataLimit)
            {
                iStatus = 1;
                sMsg = "OrderData has over the limit.";
                callbackFun(sType, iStatus, sMsg, sOrderData);
                return;
            }
        }
        orderList.Add(sOrderData);
        saveOrder(callbackFun, orderList, sOrderData);
    }

    /// <summary>
    /// 這一筆OrderData是否存在存檔中
    /// </summary>
    /// <param name="sOrderData"></param>
    /// <returns></returns>
    public bool HasThisOrder(string sOrderData)
    {
        List<string> orderList = initArkOrderList();    // 取出所有Order資料
        if (orderList == null)
        {
            return false;
        }
        return orderList.Contains(sOrderData);    // 比對是否存在
    }
 
    void saveOrder(DataHandler callbackFun, List<string> orderDataList, string sOrderData)
    {
        string sType = "save";
        int iStatus = -1;
        string sMsg = string.Empty;

        //store array
        if (orderDataList == null || orderDataList.Count <= 0)
        {
            PlayerPrefs.DeleteKey(m_sStoreKey);
            iStatus = 0;
            sMsg = "All of Order are deleted.";
        }
        else
        {
           // For example, the orders "a" and "b" are written as "a&b".
           PlayerPrefs.SetString(m_sStoreKey, string.Join("&", orderDataList.ToArray()));
           iStatus = 0;
           sMsg = "OrderData is added/saved/deleted successfully.";
        }
        callbackFun(sType, iStatus, sMsg, sOrderData);
    }

    public List<string> loadOrder()
    {
        //get current lsitOrders
        string sOrderData = PlayerPrefs.GetString(m_sStoreKey);
        if (!string.IsNullOrEmpty(sOrderData))
        {
            List<string> listOrder = (sOrderData.Split('&')).ToList();
            return listOrder;
        }
        // Returns null rather than an empty list when nothing is stored; initArkOrderList turns
        // that into an empty list.
        return null;
    }

    public void deleteOrder(DataHandler callbackFun, int deleteIndex)
    {
        List<string> orderDataList = initArkOrderList();
        string sType = "delete";
		int iStatus = -1;
        string sMsg = string.Empty;


		//check index
		if (deleteIndex > orderDataList.Count - 1) {
            iStatus = 1;
            sMsg = "deleteIndex Error!";
            callbackFun(sType, iStatus, sMsg, null);
			return;
		}

		string deleteData = orderDataList [deleteIndex];
		orderDataList.RemoveAt(deleteIndex);
        saveOrder(callbackFun, orderDataList, deleteData);
    }

	/// <summary>
	/// Removes the most recently added order; on an empty list it still calls saveOrder, which
	/// deletes the key and reports status 0 with a null order.
	/// </summary>
	public void deleteFinalOrder(DataHandler callbackFun){

        List<string> orderDataList = initArkOrderList();
        string sOrderData = null;
        if (orderDataList.Count > 0)
        {
            sOrderData = orderDataList.ElementAt(orderDataList.Count - 1);
            orderDataList.RemoveAt(orderDataList.Count - 1);
        }
        saveOrder(callbackFun, orderDataList, sOrderData);
    }

	}
