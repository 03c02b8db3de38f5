/*
 * Plays a tornado effect that gathers hit fish into slot transforms and then pays out their
 * awards. Init places the object and its three particle variants by seat and resets the counters.
 * AppendTweenObject(MultiHItFishArgs) puts each fish in a slot and tweens it for one second, and
 * each finished tween goes through MoveComplete, which shows that fish's award. Once every slot
 * has arrived, Play starts the animator and one particle tier chosen from the stay time. DelayStop
 * then stops and resets everything after the close time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValriZo;
using DG.Tweening;
using UnityEngine;
using Random = System.Random;
namespace JallaNia {
public class TornadoByDoTween : MonoBehaviour {

    public Transform DoTweenRoot;
    public GameObject[] DoTweenObjects;
    private int m_PlayerSeat;
    /// <summary>
    /// Keeps Play from starting the effect twice; Stop clears it.
    /// </summary>
    bool isPlaying = false;
    /// <summary>
    /// Number of finished move tweens, compared against NowCanUseSlot to find when all fish have
    /// arrived.
    /// </summary>
    int isCompleteCount = 0;
    /// <summary>
    /// Number of slots filled so far, which is also the index of the next free slot.
    /// </summary>
    private int NowCanUseSlot = 0;

    private List<int> m_Wins = new List<int>();
    private Animator m_Animator;

    private MultiHItFishArgs m_MultiHItFishArgs;

    public GameObject TornadoPS1;
    public GameObject TornadoPS2;
    public GameObject TornadoPS3;

    /// <summary>
    /// Particle tier from 1 to 3, taken from the stay time; 0 after Reset means no tier is chosen.
    /// </summary>
    private int m_CountJumpNum = 0;
    private float m_CloseTime = 6.8f;

    private Vector3 TornadoPosition;

	// Use this for initialization
	void Start ()
	{

	}

    public void Init(Vector3 pos, int seat)
    {
        m_Animator = gameObject.GetComponent<Animator>();
        m_PlayerSeat = GameClient.Instance.getGameSystem().getMainPlayerSeat();
        // The particle offset comes from the main player's seat, not from the seat argument: seats
        // above 1 get y +62, the others -62.
        TornadoPosition = m_PlayerSeat > 1 ? new Vector3(0, 62f, 0) : new Vector3(0, -62f, 0);

        if (TornadoPS1.activeInHierarchy)
        {
            TornadoPS1.SetActive(false);
        }
        if (TornadoPS2.activeInHierarchy)
        {
            TornadoPS2.SetActive(false);
        }
        if (TornadoPS3.activeInHierarchy)
        {
            TornadoPS3.SetActive(false);
        }

        this.transform.position = pos;

        float offset = seat == 0 || seat == 3 ? 0 : 0;
        
        TornadoPosition.x = pos.x + offset;
        // The seat argument decides only the particle rotation: for seats above 1 the particles
        // are turned 90 degrees on x.
        if (seat > 1)
        {
            TornadoPS1.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
            TornadoPS2.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
            TornadoPS3.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
        }
        if (TornadoPS1 != null)
        {
            TornadoPS1.transform.localPosition = TornadoPosition;
        }
        if (TornadoPS2 != null)
        {
            TornadoPS2.transform.localPosition = TornadoPosition;
        }
        if (TornadoPS3 != null)
        {
            TornadoPS3.transform.localPosition = TornadoPosition;
        }
        
        Reset();

    }

    public void Reset()
    {
        NowCanUseSlot = 0;
        isCompleteCount = 0;
        m_CountJumpNum = 0;
        m_CloseTime = 6.8f;
        isPlaying = false;
        
        if (TornadoPS1.activeInHierarchy)
        {
            TornadoPS1.SetActive(false);
        }
        if (TornadoPS2.activeInHierarchy)
        {
            TornadoPS2.SetActive(false);
        }
        if (TornadoPS3.activeInHierarchy)
        {
            TornadoPS3.SetActive(false);
        }

    }
    /// <summary>
    /// Puts the object in the next free slot at zero local offset and calls Play after each append.
    /// Only the first call actually starts the effect, but later calls update hitCount.
    /// </summary>
    public void AppendTweenObject(GameObject go)
    {
        go.transform.SetParent(DoTweenObjects[NowCanUseSlot].transform, false);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        NowCanUseSlot++;
        Play();
    }

    public void AppendTweenObject(MultiHItFishArgs args, int angle = 1)
    {
        m_MultiHItFishArgs = args;

        NowCanUseSlot = 0;
        isCompleteCount = 0;
        // Negative angles are clamped to 0. Any angle other than 1, including 0, moves the fish
        // downward and rotates them by 0 degrees.
        angle = angle < 0 ? 0 : angle;

        float stayTime = m_MultiHItFishArgs.StayTimeList[0];
        // The first fish's stay time sets the tier: up to 4 gives tier 1 and a 4 second close, up
        // to 6 gives tier 2 and 5.5 seconds, and above that tier 3 and 7 seconds. For example, a
        // stay time of 5 gives tier 2.
        m_CountJumpNum = stayTime <= 4  ? 1 : stayTime <= 6 ? 2 : 3;
        m_CloseTime = m_CountJumpNum == 1 ? 4f : m_CountJumpNum == 2 ? 5.5f : 7f;

        // Only as many fish as there are slots are handled; any extra fish are left untouched.
        for (var i = 0; i < DoTweenObjects.Length && i < args.fishObj.Count; i++)
        {
            // The loop variable of a for statement is shared by every iteration, so the index is
            // copied before the OnComplete lambda captures it.
            int _index = i;

            // The fish keeps its world position when reparented, then is reset to unit scale
            // before it tweens to 59 units above or below its slot.
            args.fishObj[i].transform.SetParent(DoTweenObjects[i].transform, true);
            args.fishObj[i].transform.localScale = Vector3.one;
            var randomPos = angle == 1 ? new Vector3(0, 59, 0) : new Vector3(0, -59, 0);
            
           
            args.fishObj[i].transform.DOMove(DoTweenObjects[i].transform.position + randomPos, 1,false)
                .OnComplete(() =>
                {
                  
                    MoveComplete(_index);
                }).SetEase(Ease.OutCubic);

            if (args.Kinds[i] == 117)//金幣
            {
                args.fishObj[i].transform.DORotate(new Vector3(0, 0, angle * 90), 1);
            }
            else if (args.Kinds[i] == 136 || args.Kinds[i] == 139)//鑽石
            {
                if (ValriZo.GameClient.Instance.getPlayerSystem().getMainPlayer().seat < 2)
                {
                    args.fishObj[i].transform.GetChild(0).transform.DORotate(new Vector3(0, 0, 270), 1);
                }
                else
                {
                    args.fishObj[i].transform.GetChild(0).transform.DORotate(new Vector3(0, 0, 90), 1);
                }
            }
            else if (args.Kinds[i] == 137)//幸運星
            {
            }
            else
            {
                args.fishObj[i].transform.DORotate(new Vector3(0, 0, angle * 180), 1);
            }


            // All slots are counted here before any one-second tween can finish, so MoveComplete
            // compares against the final count.
            NowCanUseSlot ++;

            
        }
    }

    /// <summary>
    /// Play runs once the last tween finishes. The award is shown for every fish, with one
    /// subtracted from its stay time.
    /// </summary>
    private void MoveComplete(int _index)
    {
        isCompleteCount++;
        if (isCompleteCount >= NowCanUseSlot)
        {
            Play();
        }
       
        ShowAwardsManager.Instance.ShowJumpMoney(m_MultiHItFishArgs.Wins[_index], m_MultiHItFishArgs.Odds[_index], m_MultiHItFishArgs.Kinds[_index], _index, 
            GameClient.Instance.getGameSystem().getMainPlayerSeat(), m_MultiHItFishArgs.StayTimeList[_index]-1, 3, true);
    }

    /// <summary>
    /// Assigning a new parent keeps world values, so the saved local position and scale are applied
    /// again to place each slot relative to the new root.
    /// </summary>
    public void SetRoot(Transform targetRoot)
    {
        DoTweenRoot = targetRoot;
        for(var i = 0; i < DoTweenObjects.Length; i++)
        {
            var scale = DoTweenObjects[i].transform.localScale;
            var pos = DoTweenObjects[i].transform.localPosition;
            DoTweenObjects[i].transform.parent = DoTweenRoot;
            DoTweenObjects[i].transform.localPosition = pos;
            DoTweenObjects[i].transform.localScale = scale;
        }
    }

    public void Play()
    {
        // hitCount is set before the isPlaying guard, so appends made while the effect is playing
        // still update it: 2 for up to two slots, 3 for more.
        if (NowCanUseSlot <= 2)
        {
            m_Animator.SetInteger("hitCount", 2);
        }
        else
        {
            m_Animator.SetInteger("hitCount", 3);
        }

      
        if (isPlaying)
            return;
        isPlaying = true;

        if (m_Animator != null)
        {
            m_Animator.SetTrigger("active");
        }

        // Only the particle variant for the current tier is enabled. With tier 0, none is, and the
        // default 6.8 second close applies.
        if (m_CountJumpNum == 1)
        {
            if (!TornadoPS1.activeInHierarchy)
            {
                TornadoPS1.SetActive(true);
            }
        }
        else if (m_CountJumpNum == 2)
        {
            if (!TornadoPS2.activeInHierarchy)
            {
                TornadoPS2.SetActive(true);
            }
        }
        else if (m_CountJumpNum == 3)
        {
            if (!TornadoPS3.activeInHierarchy)
            {
                TornadoPS3.SetActive(true);
            }
        }
        StartCoroutine(DelayStop(m_CloseTime));
    }

    /// <summary>
    /// After the close time, the effect is stopped and then fully reset, so the next append starts
    /// from slot 0.
    /// </summary>
    private IEnumerator DelayStop(float _time)
    {
        yield return new WaitForSeconds(_time);
        Stop();
        Reset();
    }

    /// <summary>
    /// Turns off the current tier's particle and fires the same "active" trigger that Play used to
    /// start the animator.
    /// </summary>
    public void Stop()
    {
        isPlaying = false;

        if (m_CountJumpNum == 1)
        {
            if (TornadoPS1.activeInHierarchy)
            {
                TornadoPS1.SetActive(false);
            }
        }
        else if (m_CountJumpNum == 2)
        {
            if (TornadoPS2.activeInHierarchy)
            {
                TornadoPS2.SetActive(false);
            }
        }
        else if (m_CountJumpNum == 3)
        {
            if (TornadoPS3.activeInHierarchy)
            {
                TornadoPS3.SetActive(false);
            }
        }

        if (m_Animator != null)
        {
            m_Animator.SetTrigger("active");
        }
    }
}
}
