/*
 * Tracks one seat's avatar and shows gifts, emoticons and a big-award badge on child objects found
 * by name under Avatar. Each gift becomes a ShowAvatarGift component on its own GameObject with a
 * per-avatar order number and a countdown. Gifts are kept in a list sorted by descending priority,
 * and the GiftSprite child shows the head entry. When a countdown ends, ShowGiftTimeoutCallback
 * removes that gift, refreshes or hides the sprite and destroys its object. SetSocialAvatarInfo
 * must run first, because every display method reads Avatar.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


namespace LanlaRia
{	
	public class I17AvatorInfoExample : MonoBehaviour 
		{

			public GameObject Avatar;
			[HideInInspector] public string PlayerNickname = string.Empty;
			[HideInInspector] public string UserTexture_id = string.Empty;
			[HideInInspector] public string UserTexture_type = string.Empty;
			[HideInInspector] public bool isMe;
			[HideInInspector] public int Pos; //座位ID 
			[HideInInspector] public int ServerTablePos; //服务器座位ID 
			[SerializeField] private  string m_PlayerID;
			public string PlayerID {
				get {
					return this.m_PlayerID;
				}
			}
			[HideInInspector] public bool HaveGift;
			[HideInInspector] public bool HavePlayer;

			/// <summary>
			/// Sorted by Priority, highest first; index 0 is the gift on screen.
			/// Destroym_AShowAvatarGift sets it to null, and the next add recreates it.
			/// </summary>
			private List<ShowAvatarGift> m_AShowAvatarGift = new List<ShowAvatarGift>();

			/// <summary>
			/// Passed to each new gift as its Order and incremented after the add, so gifts of one
			/// avatar get distinct numbers that the timeout callback matches on.
			/// </summary>
			int showorder;
			int temppriority;
			float tempRemaintime = 3f;	
			bool isShowingEmoticon = false;
			
			void Start () {
			}
			
			//设置头像信息
			public  void SetSocialAvatarInfo (GameObject go, string playerid, int pos, int Servertablepos, bool ishaveplay = false,
				bool isme = false, bool haveGift = false,string usertexture_id = "",string usertexture_type = "") 
			{
				Avatar = go;
				m_PlayerID = playerid;
				Pos = pos;
				ServerTablePos = Servertablepos;
				HavePlayer = ishaveplay;
				isMe = isme;
				HaveGift = haveGift; 
				UserTexture_id=usertexture_id;
				UserTexture_type=usertexture_type;
			}

			public void setNickName (string name)
			{
				PlayerNickname = name;
			}

			//显示礼品
			public void ShowGift(GiftType gifttype) {
				Debug.LogError("ShowGift["+Pos+"] :"+ gifttype.ToString());
				 
				GameObject temp = new GameObject();
				temp.AddComponent<ShowAvatarGift>();
				ShowAvatarGift showAvatarGift = temp.GetComponent<ShowAvatarGift>();	
				{
					// When the type is missing from the dictionary, the gift gets priority 0 and
					// 180 seconds.
					temppriority = 0;
					tempRemaintime = 180f;
					if (GameClient.Instance.PlayTogetherTestUI.m_dicGiftInfoList.ContainsKey(gifttype)){
						temppriority = GameClient.Instance.PlayTogetherTestUI.m_dicGiftInfoList[gifttype].priority;
						tempRemaintime = GameClient.Instance.PlayTogetherTestUI.m_dicGiftInfoList[gifttype].display_sec;
						Debug.LogError("ShowGift " + gifttype.ToString() +" , priority:" + temppriority +" , Remaintime:" + tempRemaintime);
					}
						
					showAvatarGift.InitShowAvatarGift(temppriority,tempRemaintime,gifttype,showorder,ShowGiftTimeoutCallback);
					AddOrderShowAvatarGiftArraybyPriority( showAvatarGift);
				}
			}
			public void ShowGift(GiftType gifttype, int priority, int display_sec) {
				     								
								GameObject temp = new GameObject();
								temp.AddComponent<ShowAvatarGift>();
								ShowAvatarGift showAvatarGift = temp.GetComponent<ShowAvatarGift>();	
								{							
									
										temppriority = priority;
										tempRemaintime = display_sec;	
									showAvatarGift.InitShowAvatarGift(temppriority,tempRemaintime,gifttype,showorder,ShowGiftTimeoutCallback);
									AddOrderShowAvatarGiftArraybyPriority( showAvatarGift);
								}
			}

			
			//insert属于礼品显示列表，高优先级会挤掉低优先级
			void AddOrderShowAvatarGiftArraybyPriority(ShowAvatarGift showAvatarGift)
			{
				if (m_AShowAvatarGift == null) {
					m_AShowAvatarGift = new List<ShowAvatarGift>();
				}

				if (m_AShowAvatarGift.Count > 0)
				{
					int oldpos = m_AShowAvatarGift.Count;
					for (int i=0;i < m_AShowAvatarGift.Count;i++)
					{
									// The gift goes before the first entry with a strictly lower
									// priority, or at the end if there is none. For example,
									// adding 4 to [5,3] gives [5,4,3], adding 6 gives [6,5,3], and
									// an equal priority lands after the existing one.
									if (m_AShowAvatarGift[i].Priority<showAvatarGift.Priority && oldpos > i){ //if temp is smaller 
										oldpos = i;
									}  
					}

					
					m_AShowAvatarGift.Insert(oldpos,showAvatarGift);
					// The sprite changes only when the new gift becomes the head.
					if (oldpos == 0) {
						Avatar.transform.Find("GiftSprite").GetComponent<UISprite>().enabled = true;	
						Avatar.transform.Find("GiftSprite").GetComponent<NGUISpriteChange>().ChangeSprite((int)m_AShowAvatarGift[0].ShowType);			
					}
				}
				else
				{// add a node 
					m_AShowAvatarGift.Add(showAvatarGift);	
					Avatar.transform.Find("GiftSprite").GetComponent<UISprite>().enabled = true;	
						Avatar.transform.Find("GiftSprite").GetComponent<NGUISpriteChange>().ChangeSprite((int)m_AShowAvatarGift[0].ShowType);			
				}

				showorder++;
			}

			public void ShowGiftTimeoutCallback(ShowAvatarGift showAvatarGift)
			{
				if (m_AShowAvatarGift.Count > 0)
				{
					int oldpos = 0;
					// Finds the position of the gift with the same Order; if none matches, the
					// position stays 0.
					for(int ii=0; ii<m_AShowAvatarGift.Count;ii++)
					{
						if (m_AShowAvatarGift[ii].Order == showAvatarGift.Order)
						{
							oldpos = ii;
						}
					}
					// Only removing the head changes the display: the sprite switches to the new
					// head, or is hidden when the list is empty.
					if (oldpos == 0)
					{
						if (m_AShowAvatarGift.Remove(showAvatarGift))
										{//if true for seccussful remove ,shoud refresh the UI
											Debug.Log("ShowGiftTimeoutCallback m_AShowAvatarGift.cout :" + m_AShowAvatarGift.Count, Debug.PrintLevel.all);
											if (m_AShowAvatarGift.Count > 0)
											{
												Avatar.transform.Find("GiftSprite").GetComponent<UISprite>().enabled = true;	
												Avatar.transform.Find("GiftSprite").GetComponent<NGUISpriteChange>().ChangeSprite((int)m_AShowAvatarGift[0].ShowType);		
											}	
											else
											{
												Avatar.transform.Find("GiftSprite").GetComponent<UISprite>().enabled = false;	
											}	
										}
					}
					else
					{
						m_AShowAvatarGift.Remove(showAvatarGift);	
					}
					
					Debug.Log("ShowGiftTimeoutCallback Destroy :" +m_AShowAvatarGift.Count, Debug.PrintLevel.all);
					// The expired gift's GameObject is destroyed only when the list was non-empty.
					Destroy(showAvatarGift.gameObject);
				}
				
			}

			public void Destroym_AShowAvatarGift()
			{
				if (m_AShowAvatarGift != null && m_AShowAvatarGift.Count > 0)
				{
					for (int i = 0; i < m_AShowAvatarGift.Count; i++)
					{
						Destroy(m_AShowAvatarGift[i].gameObject);
					}
				}
				// Later adds recreate the list through the null check in
				// AddOrderShowAvatarGiftArraybyPriority.
				m_AShowAvatarGift = null;
				Avatar.transform.Find("GiftSprite").GetComponent<UISprite>().enabled = false;	
			}

			IEnumerator _GiftLift()
			{
				yield return new WaitForSeconds(180);
				StopShowGift();
			}

			//停止显示礼品
			public  void StopShowGift()
			{
				// StopCoroutine with a string stops only runs started with that same method name
				// string.
				StopCoroutine("_GiftLift");
				Avatar.transform.Find("GiftSprite").GetComponent<UISprite>().enabled = false;	
			}

			//显示表情
			public void ShowEmoticon(string Types,int i)
			{

							// A showing emoticon is cleared before the new one is set.
							if (isShowingEmoticon)
							{
								StopEmoticon();
							}

							Avatar.transform.Find("ShowEmoticon").gameObject.SetActive(true);
						
							Avatar.transform.Find("ShowEmoticon/EmoticonSprite").GetComponent<NGUISpriteChange>().ChangeSprite(i);		
								
							// After three seconds _ShowEmoticonLife calls StopEmoticon, which
							// hides the ShowEmoticon child.
							StartCoroutine(_ShowEmoticonLife());	

			}

			IEnumerator _ShowEmoticonLife()
			{
				yield return new WaitForSeconds(3);
				StopEmoticon();
			}
			//停止显示表情
			public void StopEmoticon()
			{
				StopCoroutine(_ShowEmoticonLife());
				Avatar.transform.Find("ShowEmoticon").gameObject.SetActive(false);
				isShowingEmoticon = false;
			}
			//显示大奖
			public void ShowBigAward(string Types,string id, int money = 0)
			{
				if (Types =="award")
				{
				Avatar.transform.Find("ShowBigAward").gameObject.SetActive(true);
				}
				else
				{
					Avatar.transform.Find("ShowBigAward").gameObject.SetActive(true);
				}
				// The ShowBigAward child is hidden again three seconds later by _ShowBigAwardLife
				// through StopBigAward.
				StartCoroutine(_ShowBigAwardLife());	
			}

			IEnumerator _ShowBigAwardLife()
			{
				yield return new WaitForSeconds(3);
				StopBigAward();
			}
			
			public  void StopBigAward()
			{
				StopCoroutine(_ShowBigAwardLife());
				Avatar.transform.Find("ShowBigAward").gameObject.SetActive(false);		//停止显示大奖
			}

	}
}
