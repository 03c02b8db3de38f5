/*
 * Shows a boss's odds on its coming-up banner: after the base setup it looks up the asset name in
 * m_BossOddsDict and writes the value to OddText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
	public class BossComingUpManager : ComingUpBase
	{
        public Text OddText;  
        
		public IntegerDictionary m_BossOddsDict;
        
              
		public override void init ( string AssetName = "")
		{			
			base.init ( AssetName);
            int _value = 0;

            if (m_BossOddsDict.TryGetValue(AssetName, out _value))
            {
                OddText.text = _value.ToString() ;
            }
            else
            {
                // An unknown name leaves OddText unchanged and only logs an error.
                Debug.LogError("BOSS ComingUp Error:BossObjName"+AssetName+" Is Null!" );
            }

		}

		void OnDestroy ()
		{            
			OddText = null;                                          
            m_BossOddsDict = null;                       

			base.Destory ();
		}
	}
}
