/*
 * Shakes the camera around its starting local position while the static shake flag is set, and
 * logs swipe and drag directions. Other code starts a shake by setting shake to true. Update then
 * moves the camera randomly each frame until duration runs out, and restores both the position and
 * the duration.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraCtrl : MonoBehaviour, IBeginDragHandler, IDragHandler
{
	void Start()
	{
		camera = GetComponent<Camera>();
		// The resting position, and also the centre of every shake offset.
		locPos = transform.localPosition;
		// Keeps the inspector duration so that it can be restored after each shake.
		initDur = duration;
		transCam = transform;
		scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
    }
    [Space]
	public float power = 0.7f;
	public float duration = 1;
	public float slowDown = 1;
	private Camera camera;
	private Transform transCam;
	private Vector3 locPos;
	private float initDur;
    public static bool shake;

	private UnityEngine.SceneManagement.Scene scene;

    void Update()
    {
        Shake();
    }

    void Shake()
    {
        if (shake)
        {
            if (duration > 0)
            {
                // The offset lies inside a sphere of radius power, so with 0.7 the camera moves up
                // to 0.7 units from locPos.
                transCam.localPosition = locPos + Random.insideUnitSphere * power;
                duration -= Time.deltaTime;
            }
            else
            {
                shake = false;
                // Resetting duration lets the next shake run for the full time again.
                duration = initDur;
                transCam.localPosition = locPos;
            }
        }
        else
            return;
    }

    /// <summary>
    /// Получение направления свайпа
    /// </summary>
    void Swipe()
    {
        // Needs at least one active touch.
        Vector2 sd = Input.GetTouch(0).deltaPosition;
        // Horizontal only when |x| > |y|, so a tie goes vertical. For example, (3, -3) logs
        // "down".
        if (Mathf.Abs(sd.x) > Mathf.Abs(sd.y))
        {
            if (sd.x > 0)
                print("right");
            else
                print("left");
        }
        else
        {
            if (sd.y > 0)
                print("up");
            else
                print("down");
        }
    }

    public Text t;
    /// <summary>
    /// Interface for moving present panel util GDD ready
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 v2 = eventData.delta;
        // Uses the same classification as Swipe, applied to the first drag delta.
        if (Mathf.Abs(v2.x) > Mathf.Abs(v2.y))
        {
            if (v2.x > 0)
                print("right");
            else
                print("left");
        }
        else
        {
            if (v2.y > 0)
                print("up");
            else
                print("down");
        }
    }

    /// <summary>
    /// If OnBeginDrag is work then OnDrag is deprecated
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

}
