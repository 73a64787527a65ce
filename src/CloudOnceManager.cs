using UnityEngine;
using System;
using System.Collections.Generic;
using Pribetor.CloudOnce;
using Pribetor.CloudOnce.Internal;
using CloudApi = Pribetor.CloudOnce.Cloud.Cloud;

/// <summary>
/// The game's wrapper around CloudOnce. It sits in the Init scene: SaveManager subscribes to its
/// events in Awake, and its Start starts the cloud service, whose answers it passes on. Slots are
/// loaded and saved through PlayerSlot's cloud values; lists are stored as separator-joined strings.
/// </summary>
public class CloudOnceManager : MonoBehaviour
{
    public static event Action OnInitializeComplete;
    public static event Action OnCloudLoadComplete;
    public static event Action OnNewCloudValues;

    public static bool initComplete = false;
    public static bool cloudLoaded = false;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        CloudApi.OnInitializeComplete += HandleInitializeComplete;
        CloudApi.OnCloudLoadComplete += HandleCloudLoadComplete;
        CloudApi.OnNewCloudValues += HandleNewCloudValues;
        CloudApi.Provider.Initialize();
    }

    void OnDestroy()
    {
        CloudApi.OnInitializeComplete -= HandleInitializeComplete;
        CloudApi.OnCloudLoadComplete -= HandleCloudLoadComplete;
        CloudApi.OnNewCloudValues -= HandleNewCloudValues;
    }

    void HandleInitializeComplete()
    {
        initComplete = true;
        if (OnInitializeComplete != null)
            OnInitializeComplete();
    }

    void HandleCloudLoadComplete(bool success)
    {
        cloudLoaded = success;
        if (OnCloudLoadComplete != null)
            OnCloudLoadComplete();
    }

    void HandleNewCloudValues(string[] changedKeys)
    {
        if (OnNewCloudValues != null)
            OnNewCloudValues();
    }

    public static PlayerSlot LoadPlayerSlot(int index)
    {
        return new PlayerSlot(index);
    }

    public static void SavePlayerSlot(PlayerSlot slot)
    {
        slot.Save();
    }

    public static string StringListToString(List<string> list, char separator)
    {
        return string.Join(separator.ToString(), list.ToArray());
    }

    /// <summary>
    /// A new list each call; an empty or missing string gives an empty list.
    /// </summary>
    public static List<string> StringToStringList(string value, char separator)
    {
        if (string.IsNullOrEmpty(value))
            return new List<string>();
        return new List<string>(value.Split(separator));
    }

    public static string IntArrayToString(int[] array, char separator)
    {
        return string.Join(separator.ToString(), Array.ConvertAll(array, i => i.ToString()));
    }

    public static int[] StringToIntArray(string value, char separator)
    {
        if (string.IsNullOrEmpty(value))
            return new int[0];
        return Array.ConvertAll(value.Split(separator), int.Parse);
    }

    public static void ReportAchievement(UnifiedAchievement achievement, float percent)
    {
        achievement.ReportProgress(percent);
    }

    /// <summary>
    /// Boards are found by their name among the Leaderboards properties.
    /// </summary>
    public static void SubmitScore(int score, string boardName)
    {
        System.Reflection.PropertyInfo board = typeof(Leaderboards).GetProperty(boardName);
        if (board == null)
        {
            Debug.LogWarning("No leaderboard named " + boardName);
            return;
        }
        ((UnifiedLeaderboard)board.GetValue(null, null)).SubmitScore(score);
    }

    /// <summary>
    /// Lists the achievements with progress; the platform's own overlay is not shown here.
    /// </summary>
    public static void ShowAchievementsOverlay()
    {
        Debug.Log("Achievements:");
        foreach (UnifiedAchievement achievement in UnifiedAchievement.All)
        {
            if (achievement.Progress > 0)
                Debug.Log(achievement);
        }
    }

    /// <summary>
    /// Lists the boards that hold scores.
    /// </summary>
    public static void ShowLeaderboardsOverlay()
    {
        Debug.Log("Leaderboards:");
        foreach (UnifiedLeaderboard board in UnifiedLeaderboard.All)
        {
            if (board.Scores.Count > 0)
                Debug.Log(board);
        }
    }
}
