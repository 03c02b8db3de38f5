using UnityEngine;
namespace JallaNia
{
    public class UIToolCtrl : MonoBehaviour { }
    public class PoolObjecAssistant : MonoBehaviour { }
}
