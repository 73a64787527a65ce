/// <summary>
/// The intro screen. Skipping it (its button or Back) records that the intro was seen, so the
/// title's Play button goes straight to the worlds from then on, and leads on to the worlds.
/// </summary>
public class IntroUIManager : ContinueUIManager
{
    protected override void LeadOn()
    {
        SaveManager.Save(SaveManager.CurrentSlot, SaveManager.SAVE_INTROSEEN, 1);
        base.LeadOn();
    }
}
