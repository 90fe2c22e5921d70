/*
 * Tints the attached image with connectColor or disconnectColor. It polls the game service every
 * frame and recolors only when the connected state flips, starting with the disconnected color.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCenterConnectIcon : MonoBehaviour 
{
  GameCore core;
  bool connected;
  public Color connectColor;
  public Color disconnectColor;

  public void Start()
  {
    core = GameObject.FindObjectOfType<GameCore>();
    updateSymbol();
  }

  public void Update()
  {
    bool connectedNow = ConnectState.Connected == core.gameService.getConnectState();
    if (connected != connectedNow)
    {
      this.connected = connectedNow;
      updateSymbol();
    }
  }

  void updateSymbol()
  {
    GetComponent<Image>().color = connected ? connectColor : disconnectColor;
  }
}
