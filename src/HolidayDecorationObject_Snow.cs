/*
 * Snow variant: Open needs only the day array. It gives each day object random snow sprites,
 * shifts it sideways by a random amount and always shows it, while the night objects follow the
 * night flag.
 */
using UnityEngine;

// 下雪
public class HolidayDecorationObject_Snow : HolidayDecorationObject
{
    public int m_iMoveRangeMin = 0;
    public int m_iMoveRangeMax = 0;

    public override void Open( bool bIsNight = false )
    {
        if ( m_DayDecorationObjs == null || m_DayDecorationObjs.Length == 0 )
        {
            return;
        }

        // 設定相關顯示                
        for ( int i = 0; i < m_DayDecorationObjs.Length; i++ )
        {
            if ( m_DayDecorationObjs[i] != null )
            {
                UISprite[] sprites = m_DayDecorationObjs[i].GetComponentsInChildren<UISprite>( true );
                if ( sprites != null )
                {
                    for ( int j = 0; j < sprites.Length; j++ )
                    {
                        // The integer Random.Range excludes its maximum, so this picks 1 or 2,
                        // giving "Snow_U_01" or "Snow_U_02".
                        sprites[j].spriteName = "Snow_U_0" + UnityEngine.Random.Range( 1, 3 );
                    }
                    // The shift is an integer in the range from min up to, but not including, max;
                    // when both bounds are 0 it returns 0. Because += is used, repeated Open calls
                    // add up the offsets.
                    m_DayDecorationObjs[i].localPosition += new Vector3( UnityEngine.Random.Range( m_iMoveRangeMin, m_iMoveRangeMax ), 0, 0 );
                    m_DayDecorationObjs[i].gameObject.SetActive( true );
                }

            }
        }

        for ( int i = 0; i < m_NightDecorationObjs.Length; i++ )
        {
            if ( m_NightDecorationObjs[i] != null )
            {
                m_NightDecorationObjs[i].gameObject.SetActive( bIsNight );
            }
        }
    }
}
