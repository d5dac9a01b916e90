/*
 * Pushes a bubble upward with a constant force plus random sideways jitter, and destroys it once
 * it rises above y = 0. When the player touches it, it plays a sound, disables its collider and
 * sprite so no further contact registers, adds airVolume oxygen to the player and is destroyed
 * 0.66 s later, leaving time for the sound.
 */
using System;
using UnityEngine;

public class BubbleController : MonoBehaviour
{
    private Rigidbody2D rb2d;
    private Transform tran;

    private AudioSource auSource;

    public GameObject bubbleSprite;

    public float airVolume = 1.0f;


    void Start()
    {
        rb2d = gameObject.GetComponent<Rigidbody2D>();
        tran = gameObject.GetComponent<Transform>();
        auSource = gameObject.GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        // Buyoant force
        rb2d.AddForce(rb2d.mass * 1000 * Time.fixedDeltaTime * 0.75f * Vector2.up);

        // Horizontal movement
        rb2d.AddForce(+rb2d.mass * (5000 * UnityEngine.Random.value - 2500) * Time.fixedDeltaTime * Vector2.right);

        
        // Only exist over water
        if (tran.position.y > 0)
        {
            Destroy(gameObject);
        }
    }


    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.CompareTag("Player"))
        {
            auSource.Play();
            gameObject.GetComponent<CircleCollider2D>().enabled = false;
            bubbleSprite.SetActive(false);
            collision.gameObject.GetComponent<PlayerController>().AddO2(airVolume);
            Destroy(gameObject,0.66f);

            
        }
    }
}
