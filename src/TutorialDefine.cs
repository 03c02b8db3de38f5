
/// <summary>
/// Holds one tutorial entry from the server reply: its type name and JSON content array, as filled
/// by NewTutorialMono's callback.
/// </summary>
public class TutorialDefine {
    public class TutorialData {

        private string m_strName;

        public JSON[] m_jsonDataAry;

        public TutorialData(string strName, JSON[] jsonData){
            m_strName = strName;
            m_jsonDataAry = jsonData;
        }

        /// <summary>
        /// Leaves both name and content null.
        /// </summary>
        public TutorialData(){
            
        }

        public string TutorialName{
            get {
                return m_strName;
            }
        }

        ~TutorialData(){
            m_strName = null;
            m_jsonDataAry = null;
        }
    }
}
