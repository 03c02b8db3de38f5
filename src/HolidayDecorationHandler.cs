/*
 * Switches a scene between a day set and a night set of decoration objects, or hides both. Open
 * changes nothing and returns false unless both arrays are non-empty; otherwise it shows exactly
 * one set. Close hides everything and tolerates null arrays.
 */
using UnityEngine;

// 聖誕夜燈飾管理
public class HolidayDecorationHandler : MonoBehaviour
{
    [SerializeField]
    private Transform[] m_DayDecorationObjs;
    [SerializeField]
    private Transform[] m_NightDecorationObjs;


    /// <summary>
    /// Returns true once the sets are switched; for example, Open(true) shows the night objects and
    /// hides the day objects.
    /// </summary>
    public bool Open( bool bIsNight = false )
    {
        if( m_DayDecorationObjs == null || m_DayDecorationObjs.Length == 0 ||
            m_NightDecorationObjs == null || m_NightDecorationObjs.Length == 0 )
        {
            return false;
        }

        // 設定相關顯示                
        for( int i = 0; i < m_DayDecorationObjs.Length; i++ )
        {
            // Null slots in the arrays are skipped rather than treated as errors.
            if( m_DayDecorationObjs[ i ] != null )
            {
                m_DayDecorationObjs[ i ].gameObject.SetActive( !bIsNight );
            }
        }

        for( int i = 0; i < m_NightDecorationObjs.Length; i++ )
        {
            if( m_NightDecorationObjs[ i ] != null )
            {
                m_NightDecorationObjs[ i ].gameObject.SetActive( bIsNight );
            }
        }

        return true;
    }

    public void Close()
    {
        if( m_DayDecorationObjs != null )
        {
            for( int i = 0; i < m_DayDecorationObjs.Length; i++ )
            {
                if( m_DayDecorationObjs[ i ] != null )
                {
                    m_DayDecorationObjs[ i ].gameObject.SetActive( false );
                }
            }
        }
        if( m_NightDecorationObjs != null )
        {
            for( int i = 0; i < m_NightDecorationObjs.Length; i++ )
            {
                if( m_NightDecorationObjs[ i ] != null )
                {
                    m_NightDecorationObjs[ i ].gameObject.SetActive( false );
                }
            }
        }
    }
}
