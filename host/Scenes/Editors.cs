using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void Editor()
        {
        }

        static void DecoEditor()
        {
        }
    }
}
