using UnityEngine;

/// <summary>
/// A screen with one button that leads on: the button (or Back) fades to nextScene. The outro uses
/// it as it is, leading back to the title.
/// </summary>
public class ContinueUIManager : MonoBehaviour
{
    public tk2dUIItem continueButton;
    public string nextScene = "Title";

    protected MainController mainController;

    public void Start()
    {
        mainController = FindObjectOfType(typeof(MainController)) as MainController;
    }

    public void OnEnable()
    {
        continueButton.OnClickUIItem += HandleClick;
        FocusManager.OnBackButton += LeadOn;
        FocusManager.AddItem(continueButton);
        FocusManager.SetFocus(continueButton);
    }

    public void OnDisable()
    {
        continueButton.OnClickUIItem -= HandleClick;
        FocusManager.OnBackButton -= LeadOn;
        FocusManager.RemoveItem(continueButton);
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        LeadOn();
    }

    protected virtual void LeadOn()
    {
        // Unhooked first, so a second press during the fade starts no second scene change.
        OnDisable();
        mainController.FadeOutToScene(nextScene, 0f, false);
    }
}
