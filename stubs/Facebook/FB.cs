// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init succeeds at once and calls back; the log-in and
// share dialogs answer on the next frame, cancelled unless a test sets FB.LoginAnswer / FB.ShareAnswer; app-link
// requests answer a plain result without a link. Every call is printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }

    /// <summary>
    /// IsMobile here is a settable flag that stays false unless a test sets it, whereas the SDK
    /// derives it from the running platform.
    /// </summary>
    public static class Constants
    {
        /// <summary>Headless desktop: not a mobile build, unless a test's own code says so (Engine.Reset restores false).</summary>
        public static bool IsMobile { get; internal set; }
    }

    internal sealed class FacebookResult : ILoginResult, IShareResult
    {
        internal FacebookResult(string rawResult, bool cancelled, string error)
        {
            RawResult = rawResult;
            Cancelled = cancelled;
            Error = error;
        }

        public string Error { get; }
        public bool Cancelled { get; }
        public string RawResult { get; }

        public override string ToString()
        {
            return Cancelled ? "cancelled" : !string.IsNullOrEmpty(Error) ? "error: " + Error : "ok: " + RawResult;
        }
    }

    public static class FB
    {
        /// <summary>How a stand-in dialog answers. Test hook, not SDK surface.</summary>
        public enum Answer { Cancelled, Error, Success }

        /// <summary>Test hook (set only by a test's own code): how the next log-in dialogs answer. Engine.Reset restores Cancelled.</summary>
        public static Answer LoginAnswer { get; set; }
        /// <summary>Test hook (set only by a test's own code): how the next share dialogs answer. Engine.Reset restores Cancelled.</summary>
        public static Answer ShareAnswer { get; set; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static readonly List<Action> pending = new List<Action>();

        static FB()
        {
            Engine.FrameHooks += RunPending;
            Engine.ResetHooks += () =>
            {
                pending.Clear();
                IsInitialized = false;
                IsLoggedIn = false;
                LoginAnswer = Answer.Cancelled;
                ShareAnswer = Answer.Cancelled;
                Constants.IsMobile = false;
            };
        }

        /// <summary>Answers queued for the next frame, as a dialog or request answers later.</summary>
        static void Later(Action answer) { pending.Add(answer); }

        static void RunPending()
        {
            if (pending.Count == 0) return;
            Action[] batch = pending.ToArray();
            pending.Clear();
            foreach (Action a in batch)
            {
                try { a(); }
                catch (Exception e) { Engine.ReportException(e); }
            }
        }

        static void Log(string line) { Engine.Log("[facebook] " + line); }

        /// <summary>
        /// Init reads no app id and ignores onHideUnity and authResponse; onInitComplete runs
        /// before Init returns.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Log("Init: initialized");
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// ActivateApp only prints a line, whereas the SDK logs an app activation event to
        /// Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            Log("ActivateApp");
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string perms = permissions == null ? "" : string.Join(",", permissions);
            Log("LogInWithPublishPermissions(" + perms + "): the log-in dialog will answer " + LoginAnswer);
            // No dialog is shown and no permissions are requested: the canned answer is the one
            // set when this is called, delivered on the next frame hook.
            Answer answer = LoginAnswer;
            Later(() =>
            {
                FacebookResult result;
                switch (answer)
                {
                    case Answer.Success:
                        IsLoggedIn = true;
                        result = new FacebookResult("{\"access_token\":\"stand-in\",\"granted_permissions\":\"" + perms + "\"}", false, null);
                        break;
                    case Answer.Error:
                        result = new FacebookResult("{\"error\":\"log-in failed\"}", false, "log-in failed");
                        break;
                    default:
                        result = new FacebookResult("{\"cancelled\":true}", true, null);
                        break;
                }
                Log("log-in answered " + result);
                callback?.Invoke(result);
            });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
            Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Log("ShareLink(" + contentURL + ", \"" + contentTitle + "\", \"" + contentDescription + "\", " + photoURL +
                "): the share dialog will answer " + ShareAnswer);
            Answer answer = ShareAnswer;
            Later(() =>
            {
                FacebookResult result;
                switch (answer)
                {
                    case Answer.Success:
                        result = new FacebookResult("{\"postId\":\"stand-in\"}", false, null);
                        break;
                    case Answer.Error:
                        result = new FacebookResult("{\"error\":\"share failed\"}", false, "share failed");
                        break;
                    default:
                        result = new FacebookResult("{\"cancelled\":true}", true, null);
                        break;
                }
                Log("share answered " + result);
                callback?.Invoke(result);
            });
        }

        public static void GetAppLink(FacebookDelegate<IResult> callback)
        {
            Log("GetAppLink");
            // This always answers an empty url, whatever link opened the app, unlike the SDK.
            Later(() => callback?.Invoke(new FacebookResult("{\"url\":\"\"}", false, null)));
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IResult> callback = null)
            {
                Log("Mobile.FetchDeferredAppLinkData");
                Later(() => callback?.Invoke(new FacebookResult("{\"url\":\"\"}", false, null)));
            }
        }
    }
}
