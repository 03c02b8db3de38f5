using UnityEngine;
public class UISpriteAnimationPlus : MonoBehaviour { }
