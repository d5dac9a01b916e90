/*
 * Each frame, tints the background by the player's distance from y = 0 and keeps the sky sprite
 * level with the player horizontally, at a fixed height.
 */
using UnityEngine;

public class BGColourChanger : MonoBehaviour
{

    public Gradient oceanColourGrad;
    public SpriteRenderer bgSprite;
    public float depth;

    public float blackDepth = 500;

    public Transform playerTransform;
    public Transform skySpriteTransform;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Colour change with depth
        float playerDepth = Mathf.Abs(playerTransform.position.y);
        // The gradient is sampled at depth divided by blackDepth, clamped to 0..1, so with 500 a
        // depth of 250 samples 0.5.
        bgSprite.color = oceanColourGrad.Evaluate(Mathf.Clamp01(playerDepth / blackDepth));
        skySpriteTransform.position = new Vector3(playerTransform.position.x, 10f, 0);
    }

}
