/*
 * Delivers stored JSON payloads to methods on this GameObject, as if the data had come from
 * elsewhere. Each FakeCommand holds inline JSON or a file path to load it from, the target method
 * name, and whether to pass one array field instead of the whole object. Run takes a list index,
 * reloads the JSON from disk when a path is set, checks the array settings, records any failure in
 * that command's m_ErrorMsg, and then sends the data with SendMessage.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class FakeJsonDataPass: MonoBehaviour
{
    [System.Serializable]
    public class FakeCommand{
        public string m_JsonLoadFilePath;
        public string m_FunctionName;
        public JSON m_JsonData;
        public int m_iSelectedTag;
        public bool m_IsArray;
        public string m_ArrayRoot;
        public string m_ErrorMsg;

        public FakeCommand(){
            m_JsonLoadFilePath = string.Empty;
            m_FunctionName     = string.Empty;
            m_JsonData         = new JSON();
            m_iSelectedTag     = 0;
            m_IsArray          = false;
            m_ArrayRoot        = string.Empty;
            m_ErrorMsg         = string.Empty;
        }
    }
    
    public List<FakeCommand> m_FakeCommandList = new List<FakeCommand>();

    public void Run(int _idx)
    {
        // read json from file first
        if ( m_FakeCommandList[_idx].m_JsonLoadFilePath.Length > 0 )
        {
            string filePath = m_FakeCommandList[_idx].m_JsonLoadFilePath;

            string jsonText = File.ReadAllText( filePath );

            // Line breaks and tabs are removed before the text is assigned to serialized; this
            // also removes them inside string values.
            jsonText = jsonText.Replace( "\n", string.Empty );
            jsonText = jsonText.Replace( "\r", string.Empty );
            jsonText = jsonText.Replace( "\t", string.Empty );

            m_FakeCommandList[_idx].m_JsonData.serialized = jsonText;
        }

        if ( m_FakeCommandList[_idx].m_IsArray )
        {
            // If either array check fails, nothing is sent and m_ErrorMsg holds the reason; a
            // later successful run does not clear it.
            if ( m_FakeCommandList[_idx].m_ArrayRoot == string.Empty )
            {
                m_FakeCommandList[_idx].m_ErrorMsg = string.Format( "The \"Array Root Name\" can not be empty" );
                return;
            }

            if ( !m_FakeCommandList[_idx].m_JsonData.fields.ContainsKey(m_FakeCommandList[_idx].m_ArrayRoot) )
            {
                m_FakeCommandList[_idx].m_ErrorMsg = string.Format( "The JSON data does not contain \"{0}\" field. Please check your input of \"Array Root Name\"", m_FakeCommandList[_idx].m_ArrayRoot );
                return;
            }

            // The receiver gets a JSON[] built from the field named m_ArrayRoot, not the whole
            // object.
            JSON[] returnData = m_FakeCommandList[_idx].m_JsonData.ToArray<JSON>( m_FakeCommandList[_idx].m_ArrayRoot );

            gameObject.SendMessage( m_FakeCommandList[_idx].m_FunctionName, returnData );
        }
        else
        {
            gameObject.SendMessage( m_FakeCommandList[_idx].m_FunctionName, m_FakeCommandList[_idx].m_JsonData );
        }
    }
}
