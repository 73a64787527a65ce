using UnityEngine;

/// <summary>
/// The ending screen, shown when the last level is won. Its button (or Back) returns to the title.
/// </summary>
public class OutroUIManager : MonoBehaviour
{
    public tk2dUIItem continueButton;

    MainController mainController;

    public void Start()
    {
        mainController = FindObjectOfType(typeof(MainController)) as MainController;
    }

    public void OnEnable()
    {
        continueButton.OnClickUIItem += HandleClick;
        FocusManager.OnBackButton += GoBack;
        FocusManager.AddItem(continueButton);
        FocusManager.SetFocus(continueButton);
    }

    public void OnDisable()
    {
        continueButton.OnClickUIItem -= HandleClick;
        FocusManager.OnBackButton -= GoBack;
        FocusManager.RemoveItem(continueButton);
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        GoBack();
    }

    void GoBack()
    {
        // Unhooked first, so a second press during the fade starts no second scene change.
        OnDisable();
        mainController.FadeOutToScene("Title", 0f, false);
    }
}
