using UnityEngine;

namespace Host
{
    /// <summary>
    /// The scene builders: Unity's scenes are not files here, so each builder makes the objects
    /// that its scene's scripts look up, with the inspector values they read.
    /// </summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.SceneBuilders.Clear();
            Engine.SceneBuilders["Boot"] = Boot;
            Engine.SceneBuilders["Init"] = Init;
            Engine.SceneBuilders["Splash"] = Splash;
            Engine.SceneBuilders["Loading"] = Loading;
            Engine.SceneBuilders["Title"] = Title;
        }
    }
}
