/*
 * Spawns fish through FishMaintainer from two input fields, a fish type number and a count, each
 * at a random position and rotation with an ID counting up from 1000, then completes the fish
 * sync.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;

public class LocalCreateFish : MonoBehaviour
{
    public FishMaintainer fishMaintainer = null;
    private int idCounter;

    public UnityEngine.UI.InputField inputType;
    public UnityEngine.UI.InputField inputNum;

    public void LocalInitFishScript()
    {
        // int.Parse throws on empty or non-numeric text, so nothing is spawned in that case.
        int type = int.Parse(inputType.text);
        int fishCount = int.Parse(inputNum.text);

        int SyncCount = 0;

        for (int i = 0; i < fishCount; i++)
        {
            // Integer Range excludes its maximum, so positions fall in 0 to 99 and rotation in 0
            // to 358.
            int posX = UnityEngine.Random.Range(0, 100);
            int posY = UnityEngine.Random.Range(0, 100);
            int rotateZ = UnityEngine.Random.Range(0, 359);
            // IDs keep counting across calls; two calls of 3 give 1000 to 1002, then 1003 to 1005.
            int id = 1000 + idCounter;
            float tmp_t = 0;
            idCounter++;

            Debug.Log("Create Fish "+type+" "+fishCount+" "+posX+" "+posY+" "+rotateZ+" "+id, Debug.PrintLevel.all);

            FishMaintainer.Instance.FishActive((Fish2D.enumFishType)type,
                        posX,
                        posY,
                        rotateZ,
                        null,//path
                        0,//pathIndex
                        id,//id
                        1,//phase
                        false,//PingPong
                        tmp_t,//InitIndex
                        0,//level
                        0);//lifeTime
        }

        if (SyncCount > 0)
        {
            FishMaintainer.Instance.m_NeedSyncCount = SyncCount;
        }
        else
        {
            FishMaintainer.Instance.InitFishSyncFinish();
        }
    }
}
