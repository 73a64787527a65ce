using UnityEngine;
using System.Collections;

/// <summary>
/// The studio splash shown after boot. MainController calls Go on its first fade-in; the splash
/// stays up for showTime, then the title scene is added over it. The title's own cover hides the
/// seam, starts the title music and destroys this object.
/// </summary>
public class Splash : MonoBehaviour
{
    public float showTime = 2f;

    public void Go()
    {
        StartCoroutine(Show());
    }

    IEnumerator Show()
    {
        yield return new WaitForSeconds(showTime);

        Application.LoadLevelAdditive("Title");
    }
}
