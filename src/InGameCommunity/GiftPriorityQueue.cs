/*
	Gift data single class
*/
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{ 
	/// <summary>
	/// Holds one gift's server fields, filled by SetByJSON, together with its display fields from
	/// the shared GiftConfig entry keyed by id. isDataSetReady becomes true only at the end of
	/// SetByJSON.
	/// </summary>
	public class GiftData
	{
		public int id;
		public string name;
		public CURRENCY_TYPE currencyType;
		public double price;
		public int priority;
		public float displaySec;
		public double expiredTime;
		public string textureName;
		public string spriteName;

		public int sizeX;
		public int sizeY;
		public int profilePosBiasX;
		public int profilePosBiasY;

		public bool isDataSetReady;

		/// <summary>
		/// staticData and isStaticDataLoad are shared by every GiftData. The constructor resets
		/// both, so the next SetByJSON reads GiftConfig again.
		/// </summary>
		public static JSON staticData;
		public static bool isStaticDataLoad;

		public GiftData()
		{
			id = -1;
			name = string.Empty;
			currencyType = CURRENCY_TYPE.coin;
			price = 0;
			priority = 0;
			displaySec = 0;
			expiredTime = 0;
			isDataSetReady = false;
			isStaticDataLoad = false;

			textureName = string.Empty;
			spriteName = string.Empty;

			staticData = new JSON();
		}

		public void SetByJSON(JSON _data)
		{
			id = _data.ToInt("id");
			name = _data.ToString("item_name");
			string _currencyStr = _data.ToString("currency");
			try
			{
				// Enum.Parse needs an exact member name. On failure the error is logged and the
				// currency falls back to NONE, whose price is forced to 0.
				currencyType = (CURRENCY_TYPE)Enum.Parse(typeof(CURRENCY_TYPE), _currencyStr);	
			}
			catch
			{
				Debug.LogError("JSON \"currency\" value : "+ _currencyStr + " is not a member of the CURRENCY_TYPE enumeration.");
				currencyType = CURRENCY_TYPE.NONE;
			}
			price = (currencyType == CURRENCY_TYPE.NONE)? 0 : _data.ToDouble("price");
			priority = _data.ToInt("priority");
			displaySec = _data.ToFloat("display_sec");

			LoadStaticData();
			// The config entry is looked up by the gift id as a string, e.g. id 7 reads key "7".
			JSON _config = staticData.ToJSON(id.ToString());
			textureName = _config.ToString("texture_name");
			spriteName = _config.ToString("sprite_name");
			sizeX = _config.ToInt("size_x");
			sizeY = _config.ToInt("size_y");
			profilePosBiasX = _config.ToInt("profile_pos_bias_x");
			profilePosBiasY = _config.ToInt("profile_pos_bias_y");

			isDataSetReady = true;
		}

		public void SetGiftIcon(UISprite _icon, bool _isScale = false, bool _isPosBias = false)
		{
			// A gift that is not ready is only logged; the icon is still set from whatever fields
			// it holds.
			if(!isDataSetReady )
				Debug.LogError("[GiftData] Gift data not ready.");

			_icon.gameObject.SetActive(true);
			string _textureName = textureName;
			UIAtlas _atlas = BundleCtrl.Instance.GetUIAtlas(_textureName);
			_icon.atlas = _atlas;			
			_icon.spriteName = spriteName;
			// With _isScale the configured size is used; otherwise the sprite takes its native
			// pixel size.
			if (_isScale)
			{
				_icon.width = sizeX;	
				_icon.height = sizeY;	
			}	
			else
			{
				_icon.MakePixelPerfect();
			}			
			if (_isPosBias)
			{
				_icon.transform.localPosition = new Vector3((float)profilePosBiasX, (float)profilePosBiasY , 0f);	
			}	
			else
			{
				_icon.transform.localPosition = Vector3.one;	
			}
		}

		public static bool LoadStaticData()
		{
			// GiftConfig is read at most once while the flag stays set. A missing resource returns
			// false and leaves the flag unset, so a later call tries again.
			if (!isStaticDataLoad)
			{
				string _resName = "GiftConfig";
				TextAsset _so = BundleCtrl.Instance.GetResObject(_resName) as TextAsset;
				if (_so == null)
				{
					Debug.LogError("Can not load "+ _resName +" file.");
					return false;
				}
				else
				{
					staticData.serialized = _so.text;
					isStaticDataLoad = true;
					return true;
				}
			}
			else
			{
				return true;
			}
		}

		public enum CURRENCY_TYPE 
		{
			coin,
			gem,
			NONE,
		};
	}



	/// <summary>
	/// Keeps gifts in a list sorted by ascending priority value; the head is the next one Dequeue
	/// looks at.
	/// </summary>
	public class GiftPriorityQueue
	{
		private List<GiftData> m_GiftPQueue;

		public GiftPriorityQueue()
		{
			m_GiftPQueue = new List<GiftData>();
		}

		public void Add (GiftData _targetGift)
		{
			bool _bInsert = true;

			for (int i = 0; i < m_GiftPQueue.Count; i++)
			{
				GiftData _data = m_GiftPQueue[i];
				// The new gift goes before the first entry with an equal or higher value. For
				// example, adding 3 to [1,3,3] inserts at index 1, ahead of the existing 3s, while
				// adding 5 appends.
				if (_targetGift.priority <= _data.priority)
				{
					m_GiftPQueue.Insert(i, _targetGift);
					_bInsert = false;
					break;
				}
			}

			if (_bInsert)
			{
				m_GiftPQueue.Add(_targetGift);
			}
		}

		public GiftData Dequeue()
		{

			DateTime _now;
			// Server time is used when NetCnct.Instance exists; otherwise the local clock is used.
			if (NetCnct.Instance != null)
			{
				_now = RealTimeSinceStartUp.Instance.GetServerDateTime();
			}
			else
			{
				_now = DateTime.Now;	
			}
			DateTime _UTCbasetime = new DateTime(1970, 1, 1, 8, 0, 0);
			// Seconds since the fixed base time, on the same scale as each gift's expiredTime.
			double _unixTimeStamp = (_now - _UTCbasetime).TotalSeconds;


			GiftData _giftPeek = null;
			// Expired heads are removed and the first live one is returned but left in the list. A
			// null head ends the loop, and null is returned. displaySec becomes the seconds left,
			// e.g. expiredTime 1000 at time 990 gives 10.
			while(m_GiftPQueue.Count > 0 && m_GiftPQueue[0] != null)
			{
				if (_unixTimeStamp >= m_GiftPQueue[0].expiredTime)
				{
					m_GiftPQueue.RemoveAt(0);	
				}
				else
				{
					_giftPeek = m_GiftPQueue[0];
					_giftPeek.displaySec = (float)(_giftPeek.expiredTime - _unixTimeStamp);
					break;
				}
			}
			
			Debug.Log("[GiftPriorityQueue] Current Time : "+ _unixTimeStamp, Debug.PrintLevel.all);
			for (int i = 0; i < m_GiftPQueue.Count; i++)
			{
				Debug.Log("[GiftPriorityQueue] Name : "+ m_GiftPQueue[i].name+ " Priority : " + m_GiftPQueue[i].priority + " ExpireTime : "+ m_GiftPQueue[i].expiredTime, Debug.PrintLevel.all);
			}
			return _giftPeek;
		}

		public void Clear()
		{
			m_GiftPQueue.Clear();
		}
	}
}
