/*
 * Counts taps that flip the GameCore tester flag and shows the flag as a half-transparent red tint
 * on this Image, working only before a fixed UTC cutoff.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CheatArea : MonoBehaviour {
    private int count = 0;
    
    public void Start() {
        var gameCore = GameObject.FindObjectOfType<GameCore>();
        var image = GetComponent<Image>();
        image.color = new Color(1, 0, 0, gameCore.isTester ? 0.50f : 0.00f);
        if (gameCore.isTester) {
            // Starting at 15 puts a tester past the threshold of 6, so every later tap toggles at
            // once; others need six taps first.
            count = 15;
        }
    }

    public void OnToggleTestmode() {
        if (isCheatTestValid()) {
            var gameCore = GameObject.FindObjectOfType<GameCore>();
            this.count++;
            if (this.count >= 6) {
                gameCore.isTester = !gameCore.isTester;
                var image = GetComponent<Image>();
                image.color = new Color(1, 0, 0, gameCore.isTester ? 0.50f : 0.00f);
            }
        }
    }

    bool isCheatTestValid() {
        return DateTime.UtcNow < new DateTime(2018, 12, 24, 0, 0, 0, DateTimeKind.Utc);
    }
}
