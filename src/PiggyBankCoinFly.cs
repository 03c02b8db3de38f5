/*
 * Flies pooled coin objects along curved paths from a start point to an end point, then asks
 * PiggyBankCtrl's shared instance to show the coin collection. A coroutine spawns one coin every
 * 0.1 seconds. Each finished tween hides its coin and queues it for reuse, and a new coin is
 * instantiated only when the queue is empty.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;


public class PiggyBankCoinFly : MonoBehaviour
{
    public GameObject m_CoinObj = null;
    private Queue m_qCoinQueue = new Queue(10);
    private float m_fWaitTime = 0.1f;

    public void PlayCoinEffect(int amount, Vector2 start, Vector2 end, int left = 1)
    {
        StartCoroutine(CreateCoin(amount, start, end, left));
    }

    private IEnumerator CreateCoin(int amount, Vector2 start, Vector2 end, int left = 1)
    {
        WaitForSeconds wait = new WaitForSeconds(m_fWaitTime);
        for (int i = 0; i < amount; i++)
        {
            showCoin(start, end, amount - i, left);
            yield return wait;
        }
        yield return new WaitForSeconds(0.25f);
        PiggyBankCtrl.s_monoRef.ShowCoinCollect();
    }

    private void showCoin(Vector2 start, Vector2 end, int _index, int left)
    {
        GameObject _coin = null;
        if (m_qCoinQueue.Count == 0)
        {
            _coin = Object.Instantiate(m_CoinObj) as GameObject;
            _coin.transform.SetParent(transform);
            _coin.transform.localScale = Vector3.one;
        }
        else
        {
            _coin = m_qCoinQueue.Dequeue() as GameObject;
        }

        if (_coin != null)
        {
            _coin.transform.position = start;
            _coin.SetActive(true);
            float _offset = Random.Range(0.2f, 0.5f);
            var top = new Vector2(end.x - _offset * left, end.y * 0.5f);
            // Duration grows with _index, which counts down from amount, so the coins land
            // together: with amount 3 they start at 0, 0.1 and 0.2 s with durations 1.1, 1.0 and
            // 0.9 s, and all end at 1.1 s.
            DOVirtual.Float(0, 1, 0.8f + _index * m_fWaitTime,
                (t) =>
                {
                    var pos = SlotBaseFunc.SquareBezier(t, start, top, end);
                    _coin.transform.position = pos;
                })
                .OnComplete(() =>
                {
                    _coin.SetActive(false);
                    m_qCoinQueue.Enqueue(_coin);
                })
            .SetEase(Ease.OutCubic);
        }
    }
}
