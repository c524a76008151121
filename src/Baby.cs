/*
 * A baby that is flung into the scene, falls until it touches the floor, then paces left and right
 * around Lemur. Start gives it a random push with a downward pull. OnTriggerEnter switches it from
 * flight to strolling and strips its physics. Update then moves it along x, turning back once it
 * strays more than deltaX from Lemur. playJoy and playLose swap which sprite object is active, and
 * the joy animation's finish callback decides whether strolling resumes.
 */
using UnityEngine;


public class Baby : MonoBehaviour
{
    public GameObject go_flight;
    public GameObject go_joy;
    public GameObject go_loss;
    public GameObject go_stroll;
    public bool isMoving;
    public bool continueStroll = true;

    /// <summary>
    /// Half-width of the band around Lemur's x inside which the baby keeps its current direction.
    /// </summary>
    float deltaX = 4f;
    public float speed = 0.3f;

    float _curSpeed;

	
	/// <summary>
	/// The push has a random x in 0..1 and a random downward y; a baby in the right half of the
	/// viewport gets its x negated so it is pushed toward the centre.
	/// </summary>
	void Start ()
    {
        Vector3 v = new Vector3(Random.value, Random.value * -1, 0);
        rigidbody.velocity = new Vector3(rigidbody.velocity.x, -3, 0);
        if (Camera.main.WorldToViewportPoint(transform.position).x > 0.5)
            v.x *= -1;
        rigidbody.AddForce(v * 100);
        go_flight.SetActive(true);
        isMoving = false;

        // Randomizes the starting direction, then keeps only the magnitude in speed: with 0.3 and
        // a coin flip of -1, _curSpeed becomes -0.3 and speed stays 0.3.
        speed *= Random.value < 0.5f ? 1 : -1;
        _curSpeed = speed;
        speed = Mathf.Abs(speed);
    }
	
	void Update ()
    {
        if (isMoving)
        {
            // dx above 4 means the baby is more than 4 units right of Lemur, so it turns left;
            // between -4 and 4 it keeps going, which makes it pace back and forth.
            float dx = (transform.position - Lemur.runtime.transform.position).x;
            if (dx > deltaX)
            {
                _curSpeed = -speed;
            }
                
            if (dx < -deltaX)
            {
                _curSpeed = speed;
            }
            transform.position += new Vector3(_curSpeed * Time.deltaTime, 0, 0);
        }
	}

    /// <summary>
    /// Ignored unless the baby is strolling, so joy cannot start mid-flight, after a loss or during
    /// joy.
    /// </summary>
    public void playJoy(bool looped = false)
    {
        if (isMoving)
        {
            isMoving = false;
            go_stroll.SetActive(false);
            go_flight.SetActive(false);
            go_loss.SetActive(false);
            go_joy.SetActive(true);
            go_joy.GetComponent<UISpriteAnimation>().Reset();
            if (looped)
                go_joy.GetComponent<UISpriteAnimation>().loop = true;
            go_joy.GetComponent<UISpriteAnimation>().onFinished = joyAnimationEnded;
        }
    }

    public void playLose()
    {
        isMoving = false;
        go_stroll.SetActive(false);
        go_flight.SetActive(false);
        go_joy.SetActive(false);
        go_loss.SetActive(true);
        go_loss.GetComponent<UISpriteAnimation>().Reset();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Floor") && other.gameObject.tag == "BabyFloor")
        {
            go_flight.SetActive(false);
            go_stroll.SetActive(true);
            isMoving = true;

            // Places the baby one unit below Lemur's z.
            transform.position = new Vector3(transform.position.x, transform.position.y, Lemur.runtime.transform.position.z - 1);
            rigidbody.velocity = Vector3.zero;
            // Removing the rigidbody and collider means no further physics or trigger events, so
            // landing happens only once.
            Destroy(rigidbody);
            Destroy(collider);
        }
    }

    /// <summary>
    /// With continueStroll off, the stroll sprite is shown but isMoving stays false, so the baby
    /// stands still.
    /// </summary>
    void joyAnimationEnded(UISpriteAnimation anim)
    {
        if (continueStroll)
        {
            go_joy.SetActive(false);
            go_stroll.SetActive(true);
            isMoving = true;
        }
        else
        {
            go_joy.SetActive(false);
            go_stroll.SetActive(true);
        }
    }
}
