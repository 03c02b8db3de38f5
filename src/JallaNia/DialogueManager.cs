using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>
    /// Speech bubbles of the fish: with a chance of odds percent a fish gets a bubble showing one of
    /// the TextCount texts of its key prefix ("FISHINTO_1" ...), which follows it until closed.
    /// </summary>
    public class DialogueManager : MonoBehaviour
    {
        public GameObject m_BubblePrefab;
        public int TextCount = 5;
        public Vector3 Offset = new Vector3(0f, 80f, 0f);
        readonly Dictionary<GameObject, GameObject> m_Bubbles = new Dictionary<GameObject, GameObject>();

        /// <summary>True when a bubble was opened for fish.</summary>
        public bool ShowDialogue(GameObject fish, string keyPrefix, int odds)
        {
            if (fish == null || m_BubblePrefab == null || m_Bubbles.ContainsKey(fish) || Random.Range(0, 100) >= odds)
            {
                return false;
            }
            GameObject bubble = Instantiate(m_BubblePrefab, transform);
            bubble.SetActive(true);
            Text text = bubble.GetComponentInChildren<Text>();
            if (text != null && LanguageManager.Instance != null)
            {
                text.text = LanguageManager.Instance.GetStaticString(keyPrefix + Random.Range(1, TextCount + 1));
            }
            m_Bubbles[fish] = bubble;
            return true;
        }

        public void CloseDialogue(GameObject fish)
        {
            GameObject bubble;
            if (fish != null && m_Bubbles.TryGetValue(fish, out bubble))
            {
                m_Bubbles.Remove(fish);
                Destroy(bubble);
            }
        }

        void LateUpdate()
        {
            foreach (KeyValuePair<GameObject, GameObject> each in m_Bubbles)
            {
                if (each.Key != null && each.Value != null)
                {
                    each.Value.transform.position = each.Key.transform.position + Offset;
                }
            }
        }
    }

    /// <summary>A button that can be switched off and on.</summary>
    public class ButtonTool : MonoBehaviour
    {
        public void SetButtonDisable()
        {
            SetInteractable(false);
        }

        public void SetButtonEable()
        {
            SetInteractable(true);
        }

        void SetInteractable(bool on)
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.interactable = on;
            }
        }
    }
}
