using System.IO;
using UnityEngine;

/// <summary>
/// Loads the fish tables into EntityLibrary.TableManager on Start, each from the binary TextAsset
/// "Table/&lt;name&gt;" in Resources, then reports IsTableReady. A missing table stays empty.
/// </summary>
public class TableLoader : MonoBehaviour
{
    public static TableLoader Instance { get; private set; }

    public bool IsTableReady { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        foreach (string name in EntityLibrary.TableManager.TableNames)
        {
            TextAsset asset = Resources.Load("Table/" + name) as TextAsset;
            if (asset == null)
            {
                Debug.LogWarning("TableLoader: no table " + name);
                continue;
            }
            if (!EntityLibrary.TableManager.Load(name, new MemoryStream(asset.bytes)))
            {
                Debug.LogError("TableLoader: table " + name + " failed to load");
            }
        }
        IsTableReady = true;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
