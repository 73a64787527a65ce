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
            Engine.SceneBuilders["Credits"] = Credits;
            Engine.SceneBuilders["Crud"] = Crud;
            Engine.SceneBuilders["Intro"] = Intro;
            Engine.SceneBuilders["Outro"] = Outro;
            Engine.SceneBuilders["Cheats"] = Cheats;
            Engine.SceneBuilders["Worlds"] = Worlds;
            Engine.SceneBuilders["Levels"] = Levels;
            Engine.SceneBuilders["Game"] = Game;
            Engine.SceneBuilders["Editor"] = Editor;
            Engine.SceneBuilders["DecoEditor"] = DecoEditor;
        }
    }
}
