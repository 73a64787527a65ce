/*
 * Keeps one persistent object that initializes the Facebook SDK on Awake and shares links on
 * request. FacebookFeed stores the share parameters, logs in with publish permission when needed,
 * then shares. The share result goes to exactly one of three static callbacks: canceled, failed or
 * succeeded. A failed login also raises the canceled callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.Unity;

public class CuriousFacebook : MonoBehaviour
{
	public delegate void FacebookCanceledCallback();
	/// <summary>
	/// These are static, so subscribers outlive scene loads until CleanAllCallbacks removes them.
	/// </summary>
	public static FacebookCanceledCallback OnFacebookCanceledCallback { get; set; }
	public delegate void FacebookFeedFailedCallback();
	public static FacebookFeedFailedCallback OnFacebookFeedFailedCallback { get; set; }
	public delegate void FacebookFeedSuccessCallback();
	public static FacebookFeedSuccessCallback OnFacebookFeedSuccessCallback { get; set; }
	
	private static CuriousFacebook _instance = null;
	
	private string[] feedParams;
	
	public static CuriousFacebook instance
	{
		get{return _instance;}
	}
	
	private void Awake()
	{
		// The most recent Awake replaces any earlier instance.
		_instance = this;
		DontDestroyOnLoad(gameObject);
		StartFacebook();
	}
	
	public void CleanAllCallbacks()
	{	
		if(OnFacebookCanceledCallback != null && OnFacebookCanceledCallback.GetInvocationList() != null)
		{
			foreach(FacebookCanceledCallback listener in OnFacebookCanceledCallback.GetInvocationList())
			{
				OnFacebookCanceledCallback -= listener;
			}
		}
		if(OnFacebookFeedSuccessCallback != null && OnFacebookFeedSuccessCallback.GetInvocationList() != null)
		{
			foreach(FacebookFeedSuccessCallback listener in OnFacebookFeedSuccessCallback.GetInvocationList())
			{
				OnFacebookFeedSuccessCallback -= listener;
			}
		}
		if(OnFacebookFeedFailedCallback != null && OnFacebookFeedFailedCallback.GetInvocationList() != null)
		{
			foreach(FacebookFeedFailedCallback listener in OnFacebookFeedFailedCallback.GetInvocationList())
			{
				OnFacebookFeedFailedCallback -= listener;
			}
		}
	}
	
	private void StartFacebook()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(OnInitComplete, null);
		}
		else
		{
			FB.ActivateApp();
		}
	}
	
	private void OnInitComplete()
	{
		if(FB.IsInitialized)
		{
			FB.ActivateApp();
			print("CuriousFacebook: Initialized!");
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void FacebookLogin()
	{
		// If the SDK is not ready, this only starts initialization, and no login or share follows
		// on this call.
		if(!FB.IsInitialized)
		{
			StartFacebook();
			return;
		}
		var perms = new List<string>(){"publish_actions"};
		FB.LogInWithPublishPermissions(perms, OnLoginComplete);
	}
	
	private void OnLoginComplete(ILoginResult result)
	{
		Debug.Log("OnLoginComplete: " + result.RawResult);
		// A successful login continues straight on to the stored share.
		if(FB.IsLoggedIn)
		{
			DoFeed();
		}
		else
		{
			if(OnFacebookCanceledCallback!=null)
			{
				OnFacebookCanceledCallback();
			}
		}
	}

	public void FacebookFeed (string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "")
	{
		// Stored first so that DoFeed can read them after the asynchronous login. Indices 0 and 4
		// are the link and picture; 1 and 3 are the title and description.
		feedParams = new string[]{link,linkName,linkCaption,linkDescription,picture};
		
		if(!FB.IsLoggedIn)
		{
			FacebookLogin();
			return;
		}
		
		DoFeed();
	}
	
	private void DoFeed()
	{
		if(feedParams!=null)
		{
			// The link and the picture must be absolute URIs; an empty one is left out of the share.
			Uri linkUri = String.IsNullOrEmpty(feedParams[0]) ? null : new Uri(feedParams[0]);
			Uri imageLinkUri = String.IsNullOrEmpty(feedParams[4]) ? null : new Uri(feedParams[4]);
			FB.ShareLink(linkUri,feedParams[1],feedParams[3],imageLinkUri,LogCallback);
		}
	}	
	
	private void LogCallback(IShareResult result)
	{
		Debug.Log("LogCallback Text: " + result.RawResult);
		Debug.Log("LogCallback Error: " + result.Error);
		
		// Cancelled is checked before Error, so a canceled share that carries an error message
		// still counts as canceled.
		if(result.Cancelled)
		{
			if(OnFacebookCanceledCallback!=null)
			{
				OnFacebookCanceledCallback();
			}
		}
		else if(!String.IsNullOrEmpty(result.Error))
		{
			if(OnFacebookFeedFailedCallback!=null)
			{
				OnFacebookFeedFailedCallback();
			}
		}
		else
		{
			if(OnFacebookFeedSuccessCallback!=null)
			{
				OnFacebookFeedSuccessCallback();
			}
		}
	}
}
