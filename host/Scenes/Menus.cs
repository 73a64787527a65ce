using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void Credits()
        {
        }

        static void Crud()
        {
        }

        static void Intro()
        {
        }

        static void Outro()
        {
        }

        static void Cheats()
        {
        }
    }
}
