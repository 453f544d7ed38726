/*
 * Tracks the current level number, saves it in player prefs as "Current_Level", updates level
 * labels and spawns the prefab for that level. LoadCurrentLevel resolves the number lazily
 * (forceLevel wins over the saved value when nonzero) and builds the level only when isLevelLoaded
 * is false. CompleteLevel and RestoreProgress change the number and clear that flag, so the next
 * load replaces the previous builder. Numbers past the prefab count wrap around the array.
 */
using UnityEngine;
using UnityEngine.UI;

using DTools;

public class LevelController : MonoBehaviour
{
    private static LevelController m_instance;
	public static LevelController Instance
	{
		get
		{
            if(m_instance == null)
                m_instance = FindObjectOfType<LevelController>();
            return m_instance;
		}
	}

    public GameObject[] levelPrefabs;
    public Text[] currentLevelTexts;
    public Text levelCompleteText;

    [Header("FORCE TEST LEVEL (0 = ignore)")]
    public int forceLevel;

    /// <summary>
    /// Reads 0 until LoadCurrentLevel has resolved a number.
    /// </summary>
    public int CurrentLevelValue { get { return currentLevel is null ? 0 : (int)currentLevel; } }
	/// <summary>
	/// Any level below 4 counts as a tutorial; before loading it reads false.
	/// </summary>
	public bool IsTutorialLevel { get { return currentLevel is int i && i < 4; } }

    private int? currentLevel;
    private GameObject currentLevelBuilder;
    private bool isLevelLoaded;

    public void RestoreProgress()
    {
        // Already on level 1 means nothing changes and no rebuild happens.
        if (currentLevel is 1) return;

        // A forced test level keeps its number and is only rebuilt.
        if (forceLevel is 0)
        {
            currentLevel = 1;
            PlayerPrefs.SetInt("Current_Level", (int)currentLevel);
        }

        isLevelLoaded = false;
        LoadCurrentLevel();
    }
    /// <summary>
    /// The level is advanced and saved but not loaded; clearing isLevelLoaded makes the next
    /// LoadCurrentLevel rebuild.
    /// </summary>
    public void CompleteLevel()
    {
        if(forceLevel is 0)
        {
            AnalyticsManager.Instance.LogEvent(AnalyticsManager.Event.FinishLevel, CurrentLevelValue);
            currentLevel = Mathf.Max(1, (int)(currentLevel + 1));
            PlayerPrefs.SetInt("Current_Level", (int)currentLevel);
        }

        isLevelLoaded = false;
    }
    public void LoadCurrentLevel()
    {
        if (currentLevel is null)
            currentLevel = forceLevel is 0 ? PlayerPrefs.GetInt("Current_Level", 1) : forceLevel;

        int levelNumber = (int)currentLevel;
        // Labels refresh on every call, even when the level is already built.
        foreach (var text in currentLevelTexts)
            text.text = string.Join(" ", levelNumber, DLocalizationManager.Instance.GetLocalText("LVL"));

        if(levelCompleteText)
            levelCompleteText.text = string.Join(" ",
                DLocalizationManager.Instance.GetLocalText("Level"),
                levelNumber,
                DLocalizationManager.Instance.GetLocalText("Complete"));

        if (isLevelLoaded) return;

        if (currentLevelBuilder)
            Destroy(currentLevelBuilder);

        // Levels within the prefab count use BuildTrack(true) with their own prefab; later ones
        // cycle, so with 7 prefabs level 9 reuses index 8 % 7 = 1 with BuildTrack(false).
        if (levelNumber <= levelPrefabs.Length)
        {
            currentLevelBuilder = Instantiate(levelPrefabs[levelNumber - 1], this.transform);
            currentLevelBuilder.GetComponent<TrackBuilder>().BuildTrack(true);
        }
        else
        {
            currentLevelBuilder = Instantiate(levelPrefabs[(levelNumber - 1) % levelPrefabs.Length], this.transform);
            currentLevelBuilder.GetComponent<TrackBuilder>().BuildTrack(false);
        }

        isLevelLoaded = true;
    }
}
