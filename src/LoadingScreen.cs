/*
 * Runs a loading screen for the scene named in the static targetLevelName, which must be set
 * before this scene loads. Start begins the asynchronous load, shows one random tip and picks a
 * background sprite by scene name. The coroutine copies load progress into the bar's fill every
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{

    public static int targetLevel = 2;
    public static string targetLevelName = "";

    [SerializeField]
    private Image loadingBar;

    public GameObject tipGroupParent;

    public Image background;
    public Sprite[] backgrounds;

    

    private void Start()
    {
        StartCoroutine(LoadLevel());
        LoadRandomTip();
        SetBackground(targetLevelName);
    }
    #region Background
    /// <summary>
    /// Names not listed keep the current sprite; the listed cases need backgrounds to hold at least
    /// three sprites.
    /// </summary>
    private void SetBackground(string s)
    {
        switch (s)
        {
            case "MainMenu":
                background.sprite = backgrounds[0];
                break;
            case "IslandScene":
                background.sprite = backgrounds[0];
                break;
            case "TownScene":
                background.sprite = backgrounds[2];
                break;
            case "CaveScene":
                background.sprite = backgrounds[1];
                break;
            case "CaveScene_BuildZone":
                background.sprite = backgrounds[1];
                break;
            case "CaveScene_Small":
                background.sprite = backgrounds[1];
                break;
        }
    }
    #endregion

    #region Tips
    /// <summary>
    /// Hides every tip, then shows one child chosen by Random.Range, whose upper bound is
    /// exclusive; tipGroupParent needs at least one child.
    /// </summary>
    private void LoadRandomTip()
    {
        for (int i = 0; i < tipGroupParent.transform.childCount; i++)
        {
            tipGroupParent.transform.GetChild(i).gameObject.SetActive(false);
        }
        tipGroupParent.transform.GetChild(Random.Range(0, tipGroupParent.transform.childCount)).gameObject.SetActive(true);
    }
    #endregion

    private IEnumerator LoadLevel()
    {
        AsyncOperation gameLevel = SceneManager.LoadSceneAsync(targetLevelName);
        while (gameLevel.progress < 1f)
        {
            // Lerp from 0 to 1 returns the progress itself, so a progress of 0.45 fills 45 percent
            // of the bar.
            loadingBar.fillAmount = Mathf.Lerp(0f, 1f, gameLevel.progress) / 1f;
            yield return new WaitForEndOfFrame();
        }
    }
}
