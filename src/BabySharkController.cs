/*
 * Steers a shark toward the player each physics step, fades its song with distance and destroys
 * itself once more than 200 units away. On touching the Player-tagged object it plays a bite
 * sound, pushes itself back and calls PlayerController.TakeDamage. playerTransform must be set
 * before FixedUpdate runs; GameController assigns it right after spawning.
 */
using UnityEngine;

public class BabySharkController : MonoBehaviour
{
    private Rigidbody2D rb2d;

    public AudioSource biteAuSource;

    private Transform selfTransform;
    public SpriteRenderer sharkSprite;

    public Transform playerTransform;
    public float thrust = 100.0f;
    private Vector2 playerLocation = Vector2.zero;
    private Vector2 selfLocation = Vector2.zero;


    private AudioSource songAudio;
    public float songFalloffDistance = 10.0f;
    void Start()
    {
        rb2d = gameObject.GetComponent<Rigidbody2D>();
        selfTransform = gameObject.GetComponent<Transform>();
        songAudio = gameObject.GetComponent<AudioSource>();
    }


    

    void FixedUpdate()
    {
        // Destroy self after going far enough
        float dist = Vector3.Distance(playerTransform.position, selfTransform.position);
        if (dist > 200)
        {
            Destroy(gameObject);
        }

        // Volume depends on distance from player
        songAudio.volume = Mathf.Clamp01(-1.0f * dist / songFalloffDistance + 1.0f);



        // Update shark movement towards player
        playerLocation.x = playerTransform.position.x;
        playerLocation.y = playerTransform.position.y;

        selfLocation.x = selfTransform.position.x;
        selfLocation.y = selfTransform.position.y;
        Vector2 toPlayer = (playerLocation - selfLocation).normalized;

        rb2d.AddForce(thrust * 1000 * Time.fixedDeltaTime * toPlayer);
        // Sprite change
        if(rb2d.velocity.x > 0)
        {
            sharkSprite.flipX = false;
        }
        else
        {
            sharkSprite.flipX = true;
        }
    }
   

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.gameObject.CompareTag("Player"))
        {
            biteAuSource.Play();
            // The direction is built from positions cached in the last FixedUpdate, not from the
            // transforms at the moment of contact.
            Vector2 toPlayer = (playerLocation - selfLocation).normalized;


            rb2d.AddForce(-75000 * toPlayer);

            collision.gameObject.GetComponent<PlayerController>().TakeDamage(collision);


        }
    }
}
