using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>Hides a UI object by moving it offset to the right along x, and shows it by moving it back.</summary>
    public static class MoveObject
    {
        public static void ShowGameObjectWithX(GameObject go, bool show, float offset)
        {
            TigerCtrl.ShowGameObject(go, show, offset);
        }
    }

    /// <summary>Marquee and promotion texts: the server's colour tags as rich text.</summary>
    public static class MarqueeHandler
    {
        /// <summary>Turns "[rrggbb]text[-]" colour tags into "&lt;color=#rrggbb&gt;text&lt;/color&gt;".</summary>
        public static string ConvertStringColor(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            text = Regex.Replace(text, @"\[([0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?)\]", "<color=#$1>");
            return text.Replace("[-]", "</color>");
        }
    }

    /// <summary>The "+gems" text that jumps out of a seat when it gets gems, then goes back to its pool.</summary>
    public class AddGemText : MonoBehaviour
    {
        public float JumpHeight = 80f;
        public float JumpTime = 1f;

        /// <summary>Shows +count at pos, jumping up (down for a top seat).</summary>
        public void init(double count, Vector3 pos, bool isTop)
        {
            Text text = GetComponent<Text>();
            if (text != null)
            {
                text.text = "+" + count.ToString("N0");
            }
            transform.position = pos;
            transform.DOMoveY(pos.y + (isTop ? -JumpHeight : JumpHeight), JumpTime);
            SourceManager.Instance.EffectDespawn(gameObject, JumpTime + 0.5f, true);
        }
    }
}
