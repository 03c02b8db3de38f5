/*
 * Keeps a comma-separated list of banned words in a shared instance and offers two checks on text.
 * One reports whether any banned word occurs as a substring; the other replaces each occurrence
 * with X characters. SetBanWords must run first: until then the check returns false and masking
 * returns its input unchanged.
 */
using UnityEngine;

public class CnBanWords  {
    private static CnBanWords s_instance = new CnBanWords();

    private string[] sWordsAry;
    private string[] sWordsAry2;

    public CnBanWords()
    {
    }
    public static CnBanWords Instance
    {
        get
        {
            return s_instance;
        }
    }

    public void SetBanWords(string sData)
    {
        try
        {
            char[] delimiter = { ',' };
            // Empty entries from input such as "a,,b" stay in the array and both checks skip them.
            // A null sData throws, the error is logged, and the previous list is kept.
            sWordsAry = sData.Split(delimiter);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }

    }

    public bool IsContainsCNBanWord(string _sWord) {
        if (sWordsAry != null && sWordsAry.Length > 0) {
            for( int i=0; i<sWordsAry.Length; ++i )
            {
                if( string.IsNullOrEmpty( sWordsAry[i] ) == false )
                {
                    string sWord = sWordsAry[i];
                    if( _sWord.Contains( sWord ) == true )
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Example: with the list "ab,cd", "xabcdy" becomes "xXXXXy". Words are masked in list order,
    /// and empty entries are logged instead of being applied.
    /// </summary>
    public string GetCNModifyWords(string sOri)
    {
        try
        {
            for (int i = 0; i < sWordsAry.Length; ++i)
            {
                if (string.IsNullOrEmpty(sWordsAry[i]) == false)
                {
                    string sWord = sWordsAry[i];
                    if (sOri.Contains(sWord) == true)
                    {
                        string sMask = string.Empty;
                        for (int j = 0; j < sWord.Length; ++j)
                        {
                            sMask += "X";
                        }

                        sOri = sOri.Replace(sWord, sMask);
                    }
                }
                else
                {
                    Debug.LogError("sWordsAry[" + i + "]: " + sWordsAry[i]);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }

        return sOri;
    }
}
