using UnityEngine;

/// <summary>
/// The intro screen. Skipping it (its button or Back) records that the intro was seen, so the
/// title's Play button goes straight to the worlds from then on, and leads on to the worlds.
/// </summary>
public class IntroUIManager : MonoBehaviour
{
    public tk2dUIItem skipButton;

    MainController mainController;

    public void Start()
    {
        mainController = FindObjectOfType(typeof(MainController)) as MainController;
    }

    public void OnEnable()
    {
        skipButton.OnClickUIItem += HandleClick;
        FocusManager.OnBackButton += Skip;
        FocusManager.AddItem(skipButton);
        FocusManager.SetFocus(skipButton);
    }

    public void OnDisable()
    {
        skipButton.OnClickUIItem -= HandleClick;
        FocusManager.OnBackButton -= Skip;
        FocusManager.RemoveItem(skipButton);
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        Skip();
    }

    void Skip()
    {
        // Unhooked first, so a second press during the fade starts no second scene change.
        OnDisable();
        SaveManager.Save(SaveManager.CurrentSlot, SaveManager.SAVE_INTROSEEN, 1);
        mainController.FadeOutToScene("Worlds", 0f, false);
    }
}
