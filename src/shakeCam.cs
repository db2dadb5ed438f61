using UnityEngine;

public class shakeCam : MonoBehaviour {

	/*transform of the camera to shake. Grabs the gameObject's transform
	if null.*/
	public Transform camTransform;
	
	// How long the object should shake for.
	public float shake = 0f;
	
	// Amplitude of the shake. A larger value shakes the camera harder.
	public float shakeAmount = 10f;
	public float decreaseFactor = 1f;
	
	Vector3 originalPos;
	Vector3 shakePos;

    public static shakeCam instance = null;

    void Awake()
    {
        instance = this;

        if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
    }
	
	void OnEnable()
	{
		originalPos = camTransform.localPosition;
	}
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (shake > 0)
		{
			// Each frame jitters around shakePos, the position captured when the shake started, so
			// offsets do not accumulate frame to frame.
			Vector3 temp = shakePos + Random.insideUnitSphere * shakeAmount;
			camTransform.localPosition = new Vector3(temp.x, temp.y, temp.z);

			// Counts down in seconds scaled by decreaseFactor; with shake 0.5 and factor 1 the
			// shake lasts about half a second.
			shake -= Time.deltaTime * decreaseFactor;
		}

		else
		{
			shake = 0f;
			// Once the timer runs out the camera snaps back to the position captured in OnEnable,
			// not to shakePos.
			camTransform.localPosition = originalPos;
		}
	}

	void LateUpdate() 
	{
	}

	public void setCameraShake(float cameraShake)
	{
		// Captures the current position as the shake centre; calling again mid-shake recentres on
		// an already offset position.
		shakePos = camTransform.localPosition;
		shake = cameraShake;
	}
}
