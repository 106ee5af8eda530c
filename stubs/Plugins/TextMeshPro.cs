// Stand-in for the TextMesh Pro plug-in: a text component that holds its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = string.Empty;
    }
}
