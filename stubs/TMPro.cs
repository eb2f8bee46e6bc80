// A plain stand-in for TextMeshPro: a text component whose text the start prints.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}
