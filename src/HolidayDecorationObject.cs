/*
 * Switches its day and night decoration sets by itself when it starts. If the global Christmas
 * flag is set, it shows the set that matches the night flag; otherwise it hides both sets. Open is
 * virtual and the arrays are protected so that subclasses can replace how the sets are shown.
 */
using UnityEngine;

public class HolidayDecorationObject : MonoBehaviour
{
    [SerializeField]
    protected Transform[] m_DayDecorationObjs;
    [SerializeField]
    protected Transform[] m_NightDecorationObjs;

    private void Start()
    {

        // The flags are read only once, at Start, so later changes to them do not affect the
        // decorations.
        if( ArgsCtrl.Instance.m_bIsXmas )
        {
            Open( ArgsCtrl.Instance.m_bIsNight );
        }
        else
        {
            Close();
        }
    }

    public virtual void Open( bool bIsNight = false )
    {
        // If either array is null or empty, Open returns silently and no object is touched.
        if( m_DayDecorationObjs == null || m_DayDecorationObjs.Length == 0 ||
            m_NightDecorationObjs == null || m_NightDecorationObjs.Length == 0 )
        {
            return;
        }

        // 設定相關顯示                
        for( int i = 0; i < m_DayDecorationObjs.Length; i++ )
        {
            if( m_DayDecorationObjs[i] != null )
            {
                m_DayDecorationObjs[i].gameObject.SetActive( !bIsNight );
            }
        }

        for( int i = 0; i < m_NightDecorationObjs.Length; i++ )
        {
            if( m_NightDecorationObjs[i] != null )
            {
                m_NightDecorationObjs[i].gameObject.SetActive( bIsNight );
            }
        }

    }

    /// <summary>
    /// Unlike Open, Close works with one array missing and hides whatever the other array holds.
    /// </summary>
    public void Close()
    {
        if( m_DayDecorationObjs != null )
        {
            for( int i = 0; i < m_DayDecorationObjs.Length; i++ )
            {
                if( m_DayDecorationObjs[i] != null )
                {
                    m_DayDecorationObjs[i].gameObject.SetActive( false );
                }
            }
        }
        if( m_NightDecorationObjs != null )
        {
            for( int i = 0; i < m_NightDecorationObjs.Length; i++ )
            {
                if( m_NightDecorationObjs[i] != null )
                {
                    m_NightDecorationObjs[i].gameObject.SetActive( false );
                }
            }
        }
    }
}
