using TMPro;
using UnityEngine;

namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Shows an integer on a TextMeshPro label, e.g. 3 becomes "3".
    /// </summary>
    public class Counter : MonoBehaviour
    {
        public TMP_Text _text;

        public void UpdateCount(int count)
        {
            _text.text = count.ToString();
        }

    }
}
