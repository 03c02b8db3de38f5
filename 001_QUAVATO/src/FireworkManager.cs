using UnityEngine;
public class FireworkManager : MonoBehaviour { }
