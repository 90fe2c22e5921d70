/*
 * Opens the leaderboard or achievement UI through the game service taken from the scene's
 * GameCore, and on Android swaps in the alternative sprite. Clicks do nothing when no GameCore was
 * found.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCenterButton : MonoBehaviour 
{
  public Sprite googleGameCenter;
  IValnerelGameService gameService;

  public void Start()
  {
    if (Application.platform == RuntimePlatform.Android)
    {
      GetComponent<Image>().sprite = googleGameCenter;
      UtilEngine.BroadcastAll("GlobalFixMySprite", gameObject);
    }
    GameCore core = GameObject.FindObjectOfType<GameCore>();
    if (core)
    {
      gameService = core.gameService;
    }
  }

  public void OnClickOpenLeaderboardUI()
  {
    if (gameService != null)
    {
      gameService.showScoreUi();
    }
  }

  public void OnClickOpenAchievmentUI()
  {
    if (gameService != null)
    {
      gameService.showAchievementUi();
    }
  }
}
