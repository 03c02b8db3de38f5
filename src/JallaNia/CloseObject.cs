/*
 * Turns off or destroys each GameObject listed in obj, skipping empty entries; Unity removes
 * destroyed objects at the end of the frame.
 */
using UnityEngine;

namespace JallaNia
{
    public class CloseObject : MonoBehaviour
    {
        [SerializeField]
        GameObject[] obj;
        public void DisActiveObj()
        {
            for (int i = 0; i < obj.Length; i++)
            {
                if (obj[i] != null)
                {
                    obj[i].SetActive(false);
                }
            }
        }

        public void DestroyObj()
        {
            for (int i = 0; i < obj.Length; i++)
            {
                if (obj[i] != null)
                {
                    Destroy(obj[i]);
                }
            }
        }
    }
}
