/// <summary>
/// Holds an achievement popup's title, text, stay time and picture; GetJSON packs only the first
/// three.
/// </summary>
public class AchievementHUDData
{
    public string m_sTitle = "";
    public string m_sContent = "";
    public float m_fStayTime = -1;
    public AchievementPicData m_PicData = new AchievementPicData();

    public JSON GetJSON()
    {
        JSON js = new JSON();
        js["title"] = m_sTitle;
        js["content"] = m_sContent;
        // m_PicData gets no key here.
        js["stay_time"] = m_fStayTime;

        return js;
    }
}
