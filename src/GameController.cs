/*
 * Holds the game paused until Q is pressed, then each frame records the deepest y reached, updates
 * the depth label and spawns bubbles and baby sharks around the player on timers compared with
 * Time.time. Spawned sharks are kept in a list so ResetGame can destroy them, pause time again,
 * show the start panel with the max depth and call PlayerController.ResetGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public class GameController : MonoBehaviour
{

    public GameObject bubble;
    public PlayerController pc;
    public Transform playerTransform;
    public float bubbleSpread = 45f;
    public float bubbleSpawnRate = 25f;
    private float spawnNextBubble;

    public Text depthText;

    private bool startstate = true;

    public GameObject startPanel;
    public Text maxDepthText;
    private float maxDepth;

    public GameObject babyShark;
    public float spawnNextBabyShark = 15f;
    public float babySharkSpawnRate;
    [SerializeField] List<GameObject> sharks = new List<GameObject>();
    void Start()
    {
        // A zero time scale stops FixedUpdate and halts Time.time, so no physics or timed spawns
        // happen until Q is pressed.
        Time.timeScale = 0.0f;
    }

    void Update()
    {
        // Keyboard input
        if (startstate)
        {
            if (Input.GetKey(KeyCode.Q))
            {
                Time.timeScale = 1.0f;
                startstate = false;
                startPanel.SetActive(false);
            }
        }

        // Depth is negative y, so maxDepth holds the lowest y seen and ResetGame negates it for
        // display.
        if (playerTransform.position.y < maxDepth)
        {
            maxDepth = playerTransform.position.y;
        }

        // Update ui
        depthText.text = String.Format("Depth {0:F0}m", -1 * playerTransform.position.y);

        // Spawn bubbles
        if (Time.time > spawnNextBubble)
        {
            // The x position is uniform across bubbleSpread centred on the player; with 45 it
            // ranges from 22.5 left to 22.5 right, always 15 units below.
            Vector3 spawnPos = new Vector3(playerTransform.position.x - bubbleSpread/2f + bubbleSpread * UnityEngine.Random.value,
                                            playerTransform.position.y - 15f,
                                            0);
            GameObject temp = Instantiate(bubble, spawnPos, Quaternion.identity);
            Destroy(temp,10f);
            // At 25 per second the next bubble is due 0.04 s later; at most one bubble spawns per
            // frame.
            spawnNextBubble = Time.time + 1f / bubbleSpawnRate;
        }

        // Spawn baby sharks
        if(Time.time > spawnNextBabyShark)
        {
            
            float displacement;
            if (UnityEngine.Random.value < 0.5)
            {
                displacement = -15f;
            }
            else
            {
                displacement = 15f;
            }

            float depth = -20f * UnityEngine.Random.value;
            Vector3 spawnPos = new Vector3(playerTransform.position.x + displacement,
                                            playerTransform.position.y + depth,
                                            0);

            GameObject temp = Instantiate(babyShark, spawnPos, Quaternion.identity);
            sharks.Add(temp);
            temp.GetComponent<BabySharkController>().playerTransform = this.playerTransform;
            // The spawn rate is depth divided by 1000, clamped to 1/30..5 per second: at depth 20
            // the gap is 30 s, at depth 2000 it is 0.5 s.
            babySharkSpawnRate = Mathf.Clamp(Mathf.Abs(playerTransform.position.y) / 1000f,1f/30f,5f);
            spawnNextBabyShark = Time.time + 1f / babySharkSpawnRate;
        }

        // Quit on Esc
        if (Input.GetKey("escape"))
        {
            Application.Quit();
        }
    }

    public void ResetGame()
    {
        foreach (GameObject go in sharks)
        {
            Destroy(go);
        }
        // Emptying the list after destroying keeps the next reset from revisiting the same
        // objects.
        sharks.Clear();
        startstate = true;
        Time.timeScale = 0.0f;
        startPanel.SetActive(true);
        maxDepthText.text = String.Format("Max Depth Reached: \r\n {0:F0}m", -1 * maxDepth);
        pc.ResetGame();
    }

}
