// Stand-in for TextMeshPro, not TextMeshPro: a text only holds what the scripts set; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public float alpha = 1f;

        public void SetText(string sourceText) => text = sourceText;
    }
}
