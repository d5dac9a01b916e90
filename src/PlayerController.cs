/*
 * Drives the diver with physics forces and manages its oxygen, which drains each physics step,
 * refills above the surface and from bubbles through AddO2, and is shown on a colour-graded
 * slider. Below y = 0 both axes steer under heavy drag; above it only horizontal input applies.
 * Low oxygen plays a suffocation sound, and empty oxygen calls GameController.ResetGame, which
 * calls back into ResetGame here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    private Rigidbody2D rb2d;
    private Transform tran;
    public Slider O2Slider;
    public Image O2SliderFill;
    public Gradient O2fillColorGrad;

    public float thrust = 100.0f;

    public float maxO2=30.0f;
    public float O2BurnRate = 1.0f;
    public float currentO2= 100.0f;

    public GameController gc;

    private AudioSource auSource;
    public AudioClip sufficateSound;
    // Start is called before the first frame update
    void Start()
    {
        rb2d = gameObject.GetComponent<Rigidbody2D>();
        tran = gameObject.GetComponent<Transform>();
        auSource = gameObject.GetComponent<AudioSource>();
        auSource.clip = sufficateSound;
        

        O2Slider.maxValue = maxO2;
        O2Slider.value = currentO2;
    }


    void FixedUpdate()
    {
        // deal with oxygen
        AddO2(-1*O2BurnRate*Time.fixedDeltaTime);

        // player 2d movement
        Vector2 toAdd = Vector2.zero;

        if(transform.position.y < 0)
        {
            toAdd += Input.GetAxis("Vertical") * Vector2.up;
            rb2d.drag = 10;
        }
        else
        {
            rb2d.drag = 1;
            AddO2(+5 * Time.fixedDeltaTime);
        }
        // Disable controls when above water
        toAdd += Input.GetAxis("Horizontal") * Vector2.right;

        rb2d.AddForce(thrust * 1000 * toAdd * Time.fixedDeltaTime);


        //deal with oxygen
        UpdateSlider();
        // The warning threshold scales with the burn rate, so it always sounds with about five
        // seconds of underwater air left; at rate 1.25 that is below 6.25.
        if (currentO2 < 5 * O2BurnRate && !auSource.isPlaying)
        {
            auSource.Play();

        }
        if(currentO2 >= 5 * O2BurnRate)
        {
            auSource.Stop();
        }
        if(currentO2 <= 0)
        {
            gc.ResetGame();
            // Refilling to 10 keeps the next physics step from triggering another reset
            // immediately.
            currentO2 = 10f;
            auSource.Stop();
        }
    }

    private void UpdateSlider()
    {
        O2Slider.value = currentO2;
        O2SliderFill.color = O2fillColorGrad.Evaluate(currentO2 / maxO2);
    }

    public void AddO2(float num)
    {
        // The clamp keeps oxygen within 0..maxO2, so the starting value of 100 drops to maxO2 on
        // the first call.
        currentO2 = Mathf.Clamp(currentO2 + num, 0.0f, maxO2);
    }

    public void TakeDamage(Collision2D collision)
    {

        // Each hit adds 0.25 to the burn rate until ResetGame restores it to 1.
        O2BurnRate += 0.25f;
    }

    public void ResetGame()
    {
        O2BurnRate = 1.0f;
        tran.position = Vector3.zero;
    }
}
