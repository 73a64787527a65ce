using UnityEngine;

/// <summary>
/// The cheat screen, reached from the title when cheats are allowed. The player steps the world
/// and level with its buttons; Start makes a new game with every level up to that one unlocked
/// (SaveManager.CreateCheatGame returns to the title by itself). Back returns to the title.
/// </summary>
public class CheatsUIManager : MonoBehaviour
{
    public tk2dUIItem[] buttons;
    public tk2dUIItem startButton;
    public tk2dTextMesh worldText;
    public tk2dTextMesh levelText;

    /// <summary>
    /// Levels per world: the last level of the last world is the boss level, Level_4_25.
    /// </summary>
    const int LevelsPerWorld = 25;

    MainController mainController;
    int world = 1;
    int level = 1;

    public void Start()
    {
        mainController = FindObjectOfType(typeof(MainController)) as MainController;
        ShowChoice();
    }

    public void OnEnable()
    {
        foreach (tk2dUIItem b in buttons)
        {
            b.OnClickUIItem += HandleClick;
            FocusManager.AddItem(b);
        }
        FocusManager.SetFocus(startButton);
        FocusManager.OnBackButton += GoBack;
    }

    public void OnDisable()
    {
        foreach (tk2dUIItem b in buttons)
        {
            b.OnClickUIItem -= HandleClick;
            FocusManager.RemoveItem(b);
        }
        FocusManager.OnBackButton -= GoBack;
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        switch (clickedItem.name)
        {
            case "WorldDown":
                if (world > 1) world--;
                break;
            case "WorldUp":
                if (world < SaveManager.WorldsTotal) world++;
                break;
            case "LevelDown":
                if (level > 1) level--;
                break;
            case "LevelUp":
                if (level < LevelsPerWorld) level++;
                break;
            case "StartButton":
                // Unhooked first: the cheat game fades to the title itself, and a second press
                // must not start it again.
                OnDisable();
                SaveManager.instance.CreateCheatGame(world, level);
                return;
            case "BackButton":
                GoBack();
                return;
        }
        ShowChoice();
    }

    void ShowChoice()
    {
        worldText.text = "World " + world;
        levelText.text = "Level " + level;
        print("Cheat game: " + worldText.text + ", " + levelText.text);
    }

    void GoBack()
    {
        OnDisable();
        mainController.FadeOutToScene("Title", 0f, false);
    }
}
