/*
 * Reads the "fishArray" text resource into a JSON object on the first lookup and reuses it
 * afterwards. Each lookup returns one formation entry by its key.
 */
using UnityEngine;

public class FishFormationConfig
{
    public static JSON LoadFishFormationConfig()
    {
        JSON result = new JSON();
        TextAsset textAsset = Resources.Load("fishArray") as TextAsset;
        result.serialized = textAsset.text;
        return result;
    }

    public JSON GetFishFormationData(int ArrayKey)
    {
        if (this.m_JsonConfigData == null)
        {
            this.m_JsonConfigData = FishFormationConfig.LoadFishFormationConfig();
        }
        // Pads the number to three digits: 7 gives "f007", 123 gives "f123", and 1234 gives
        // "f1234".
        string key = "f" + ArrayKey.ToString("000");
        return this.m_JsonConfigData.ToJSON(key);
    }

    private JSON m_JsonConfigData;
}
