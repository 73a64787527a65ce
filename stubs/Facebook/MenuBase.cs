// Stand-in for the Facebook SDK example scenes' menu base (Facebook.Unity.Example.MenuBase): OnGUI draws the
// subclass's buttons through UnityEngine.GUI (the host presses one with "gui LABEL"), results are recorded and printed.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        /// <summary>The last result handed to HandleResult (for tests), or null.</summary>
        [System.NonSerialized] internal IResult LastResult;

        protected abstract void GetGui();

        /// <summary>True in the OnGUI pass where the host presses the button with this label.</summary>
        protected bool Button(string label)
        {
            return GUI.Button(label);
        }

        protected void HandleResult(IResult result)
        {
            LastResult = result;
            string text = result == null ? "null result"
                : result.Cancelled ? "cancelled: " + result.RawResult
                : !string.IsNullOrEmpty(result.Error) ? "error: " + result.Error
                : "success: " + result.RawResult;
            Engine.Log("[facebook] " + GetType().Name + " result " + text);
        }

        void OnGUI()
        {
            GetGui();
        }
    }
}
