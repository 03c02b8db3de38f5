/*
 * Moves one pooled coin through two timed phases set by Trigger. After the launch delay, Play
 * shows the coin and tweens it to its jump point over 0.5 s. At the collect time, SetCollectMove
 * starts an eased flight from the coin's current position to the collect point. Finished then
 * credits any win the coin carries and returns it to CoinPool.
 */
using UnityEngine;

public class OceanKing_ItemCoin : MonoBehaviour
{
    public Vector3 drop_pos;//上拋座標
    public Vector3 collect_pos;//回收座標
    public float coin_flying_duration; //回到玩家身上的時間
    public int pos_bias_rate=25;//(一口氣噴出幾個，超過此數字表示要把coin集中噴在一起)

    private float t;
    private float dt;
    private bool isCollectMove;

    private bool needUpdatePlayerMoney; //是否需要執行UpdatePlayerMoneyUI
    private double winMoney;//coin噴出之後獲得的錢
    private float fDelay_time;

    void Start()
    {
        t = 0;
        dt = 0;
    }

    public void Trigger(Vector3 _start_pos,Vector3 _jump_pos,Vector3 _collect_pos, float _delay_time,float _collect_time, double win = 0)
	{
        t = 0; dt = 0;
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
        drop_pos = _jump_pos;
        collect_pos = _collect_pos;
        this.transform.localPosition = _start_pos;

        // Cancelling first drops any schedule left from the coin's previous use in the pool, so
        // stale calls from that use cannot fire.
        this.CancelInvoke("Play");
        this.CancelInvoke("SetCollectMove");
        Invoke("Play", _delay_time);
        Invoke("SetCollectMove", _collect_time);

        winMoney = win;
        fDelay_time = _delay_time;
        isCollectMove = false;
    }

    void TweenPos()
    {
        float y = this.transform.localPosition.x - drop_pos.x;
        TweenPosition.Begin(this.gameObject, 0.5f, drop_pos);
    }

    public void Play()
    {
        this.gameObject.GetComponentInChildren<Animator>().SetTrigger("Drop");
        this.gameObject.GetComponentInChildren<Animator>().Play(0, 0, 0);
        this.gameObject.SetActive(true);
        TweenPos();
    }

    void Update()
    {
        if (isCollectMove == true)
        {
            dt += Time.deltaTime;
            t = Mathf.Clamp01(dt / coin_flying_duration);
            // A quarter sine eases out, moving fast at first and slowing on arrival. Halfway
            // through the duration, t is about 0.71.
            t = Mathf.Sin(t * Mathf.PI * 0.5f);
            float x = Mathf.Lerp(drop_pos.x, collect_pos.x, t);
            float y = Mathf.Lerp(drop_pos.y, collect_pos.y, t);
            // z is forced to 0 during the collection flight.
            this.transform.position = new Vector3(x, y, 0);
            if (dt >= coin_flying_duration)
            {
                isCollectMove = false;
                t = 0;
                Finished();
            }
        }
    }

    void Finished()
    {
        // Only a coin given a positive win credits money, and only when PlayerInfoManager exists.
        if (winMoney > 0 && PlayerInfoManager.Instance != null)
        {
            PlayerInfoManager.Instance.AddMyMoney(winMoney);
        }
        this.CancelInvoke("Play");
        this.CancelInvoke("SetCollectMove");
        PathologicalGames.PoolManager.Pools["CoinPool"].Despawn(this.transform);
    }

    void OnDestroy() 
    {
    }

    public void SetCollectMove()
    {
        isCollectMove = true;
        // Starting from the current position makes the flight begin wherever the jump tween left
        // the coin.
        drop_pos = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
    }
}
