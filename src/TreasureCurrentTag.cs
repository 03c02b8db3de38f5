/*
 * Bobs the Tag up and down while enabled. Each half-second move to local y -20 chains a move back
 * to 0 and then repeats, and the chain stops once the object is inactive. Disabling resets the
 * position.
 */
using UnityEngine;
using FishCore;
using DG.Tweening;

public class TreasureCurrentTag : MonoBehaviour
{
	[SerializeField]
	private Transform Tag;
	void OnEnable()
	{
		Down();
	}

	public void OnDisable()
	{
		Tag.localPosition = Vector2.zero;
	}

	void Down()
	{
		if (gameObject.activeInHierarchy)
		{
			Tag.DOLocalMoveY(-20, 0.5f).OnComplete(() => { Up(); });
		}
	}

	public void Up()
	{
		if (gameObject.activeInHierarchy)
		{
			Tag.DOLocalMoveY(0, 0.5f).OnComplete(() => { Down(); });
		}
	} 
}
