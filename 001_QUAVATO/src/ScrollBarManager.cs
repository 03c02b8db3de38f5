using UnityEngine;
public class ScrollBarManager : MonoBehaviour { }
