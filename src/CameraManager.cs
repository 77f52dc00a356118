/*
 * Singleton camera controller that runs four steps in LateUpdate in a fixed order: a greyscale
 * fade, following a named entity, clamping the view to bounds, and then a shake offset. The shake
 * removes its previous offset and adds the new one, so its displacement does not build up across
 * frames. Following and bounds act on the position as it stands, including the last shake offset.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public enum CAMERACOLOR
    {
        UNDEFINED = -1,
        NORMAL,
        GREY,
    };

    /**
     * Singleton.
     **/
    public static CameraManager Instance = null;

    /// <summary>
    /// UNDEFINED means no fade is running. The field starts at the enum's zero value, NORMAL, with
    /// a negative countdown, so the first LateUpdate immediately sets the strength to 0.
    /// </summary>
    private CAMERACOLOR m_currentColor;

    private float shakeDuration;
    private float shakeCountdown;
    private float shakePeriod;
    private float shakePower;
    private float shakeDamping;
    private int shakePeriodCount;
    private Vector3 shakeOffset = Vector3.zero;
    private Vector3 shakeDirection = Vector3.zero;

    public float fadeColorDuration = 1.0f;
    private float m_fadeColorCountdown = -1f;

    private GreyScale m_greyscale;

    private string followTargetAtlasName = string.Empty;
    private Vector3 followOffset = Vector3.zero;
    private Vector3 followAxis = Vector3.zero;
    private float followSpeedMax;
    private float followSpeedMaxDistance;

    private Vector2 boundsMin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
    private Vector2 boundsMax = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

    /*
     * MonoBehaviour METHODS
     */
    void Awake()
    {
        Instance = this;

        m_greyscale = GetComponent<GreyScale>();
    }

    void Start()
    {

    }

    void LateUpdate()
    {
        UpdateColor();

        UpdateFollow();
        UpdateBounds();
        UpdateShake();
    }

    void UpdateColor()
    {
        if (m_currentColor == CAMERACOLOR.UNDEFINED)
            return;

        // Example with duration 1 and 0.25 s left: strength is 0.25, so NORMAL is at 0.25 grey on
        // its way down and GREY is at 0.75 on its way up.
        m_fadeColorCountdown -= Time.deltaTime;
        if (m_fadeColorCountdown <= 0f)
        {
            UpdateFinalColor();
        }
        else
        {
            float strength = m_fadeColorCountdown / fadeColorDuration;

            switch (m_currentColor)
            {
                case CAMERACOLOR.NORMAL:
                    m_greyscale._Strength = strength;
                    break;

                case CAMERACOLOR.GREY:
                    m_greyscale._Strength = 1f - strength;
                    break;
            }
        }
    }

    public void ChangeColor(CAMERACOLOR color, bool playFade = true)
    {
        m_currentColor = color;
        if (playFade)
        {
            m_fadeColorCountdown = fadeColorDuration;
        }
        else
        {
            // Without a fade the final strength is applied at once and the state returns to
            // UNDEFINED.
            UpdateFinalColor();
        }

    }

    void UpdateFinalColor()
    {
        switch (m_currentColor)
        {
            case CAMERACOLOR.NORMAL:
                m_greyscale._Strength = 0f;
                break;

            case CAMERACOLOR.GREY:
                m_greyscale._Strength = 1f;
                break;
        }
        m_currentColor = CAMERACOLOR.UNDEFINED;


    }
    /**********************
     * SHAKE                *
     **********************/
    public void Shake(float duration = 1f, float period = 0.05f, float power = 0.3f, float damping = 0.7f)
    {
        // Picks a random unit direction in the XY plane.
        float angleInRad = Random.Range(0f, 2f * Mathf.PI);
        Shake(new Vector3(Mathf.Cos(angleInRad), Mathf.Sin(angleInRad), 0f), duration, period, power, damping);
    }

    public void Shake(Vector3 direction, float duration = 1f, float period = 0.05f, float power = 0.3f, float damping = 0.7f)
    {
        if (IsShaking())
        {
            // Removing the old offset first keeps the camera from being left displaced when a
            // shake restarts.
            StopShake();
        }

        shakeDirection = direction;
        shakeDuration = duration;
        shakeCountdown = duration;
        shakePeriod = period;
        shakePower = power;
        shakeDamping = damping;

        shakeOffset = Vector3.zero;
        shakePeriodCount = 0;
    }

    public void StopShake()
    {
        Vector3 pos = transform.position;

        pos -= shakeOffset;

        transform.position = pos;
        shakeOffset = Vector3.zero;
    }

    public bool IsShaking()
    {
        return (shakeCountdown > 0f);
    }

    void UpdateShake()
    {
        if (shakeCountdown <= 0f)
            return;

        shakeCountdown -= Time.deltaTime;

        if (shakeCountdown <= 0f)
        {
            StopShake();
            return;
        }

        Vector3 pos = transform.position;

        pos -= shakeOffset;

        // Each period is a sawtooth running from -power to +power, shrunk by damping once per
        // completed period. Example with period 0.05, power 0.3 and damping 0.7, 0.12 s in: phase
        // is 2.4, the raw value is (0.8 - 1) × 0.3 = -0.06, and after two dampings it is -0.0294.
        float phase = (shakeDuration - shakeCountdown) / shakePeriod;
        shakePeriodCount = (int) Mathf.Floor(phase);
        float amplitude = ((phase - Mathf.Floor(phase)) * 2f - 1f) * shakePower;
        for (int i = 0; i < shakePeriodCount; ++i)
        {
            amplitude *= shakeDamping;
        }

        shakeOffset = shakeDirection * amplitude;

        pos += shakeOffset;

        transform.position = pos;
    }

    /**********************
    * LIMIT CAMERA          *
     *********************/
    public void SetCameraBounds(float xmin, float xmax, float ymin = float.NegativeInfinity, float ymax = float.PositiveInfinity)
    {
        // The y limits default to unbounded, so only horizontal limits apply unless they are
        // given.
        boundsMin.x = xmin;
        boundsMin.y = ymin;
        boundsMax.x = xmax;
        boundsMax.y = ymax;
    }

    public void ResetCameraBounds()
    {
        SetCameraBounds(float.NegativeInfinity, float.PositiveInfinity, float.NegativeInfinity, float.PositiveInfinity);
    }

    public void UpdateBounds()
    {
        if (boundsMin.x == float.NegativeInfinity &&
            boundsMin.y == float.NegativeInfinity &&
            boundsMax.x == float.NegativeInfinity &&
            boundsMax.y == float.NegativeInfinity)
            return;

        // Screen corners projected at the camera's distance from z = 0 give the visible world
        // width and height.
        Vector3 screenMinInWorld = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, -transform.position.z));
        Vector3 screenMaxInWorld = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, -transform.position.z));

        Vector2 currentScreenSize = new Vector2(screenMaxInWorld.x - screenMinInWorld.x, screenMaxInWorld.y - screenMinInWorld.y);

        Vector3 myPos = transform.position;

        Vector3 offset = Vector3.zero;

        int correctionNumberX = 0;
        int correctionNumberY = 0;

        if (transform.position.x - currentScreenSize.x / 2f < boundsMin.x)
        {
            offset.x -= transform.position.x - currentScreenSize.x  / 2f - boundsMin.x;
            ++correctionNumberX;
        }

        if (transform.position.x + currentScreenSize.x / 2f > boundsMax.x)
        {
            offset.x -= transform.position.x + currentScreenSize.x / 2f - boundsMax.x;
            ++correctionNumberX;
        }

        // When the view is wider than the bounds, both edges push and the average centres it.
        // Example: width 10, bounds 0..8, camera x 4: the left edge gives +1, the right edge gives
        // -1, and the average 0 leaves the camera at the bounds' centre 4.
        if (correctionNumberX > 1)
        {
            offset.x /= correctionNumberX;
        }

        if (transform.position.y - currentScreenSize.y / 2f < boundsMin.y)
        {
            offset.y -= transform.position.y - currentScreenSize.y / 2f - boundsMin.y;
            ++correctionNumberY;
        }

        if (transform.position.y + currentScreenSize.y / 2f > boundsMax.y)
        {
            offset.y -= transform.position.y + currentScreenSize.y / 2f - boundsMax.y;
            ++correctionNumberY;
        }

        if (correctionNumberY > 1)
        {
            offset.y /= correctionNumberY;
        }

        if (offset.x != 0f || offset.y != 0f)
        {
            myPos += offset;
            transform.position = myPos;
        }
    }


    /**********************
     * FOLLOW               *
     *********************/
    public void Follow(string entityAtlasName, Vector2 offset, float speedMax = float.PositiveInfinity, float speedMaxDistance = 0f)
    {
        Follow(entityAtlasName, offset, Vector2.zero, speedMax, speedMaxDistance);
    }

    /// <summary>
    /// A zero axis follows freely; otherwise the camera moves only along that axis.
    /// </summary>
    public void Follow(string entityAtlasName, Vector2 offset, Vector2 axis, float speedMax = float.PositiveInfinity, float speedMaxDistance = 0f)
    {
        followTargetAtlasName = entityAtlasName;
        followSpeedMax = speedMax;
        followSpeedMaxDistance = speedMaxDistance;
        followOffset = offset;
        followAxis = axis;
    }

    public void StopFollow()
    {
        followTargetAtlasName = string.Empty;
    }

    public void UpdateFollow()
    {
        if (followTargetAtlasName == string.Empty)
            return;

        Entity entity = (Entity)WorldAtlas.Instance.GetByName(followTargetAtlasName);
        if (entity == null)
            return;

        Vector3 myPos = transform.position;

        Vector3 targetPos = entity.transform.position + followOffset;
        // The camera keeps its own depth.
        targetPos.z = myPos.z;

        Vector3 toTargetPos = targetPos - myPos;

        if (followAxis != Vector3.zero)
        {
            toTargetPos = Vector3.Project(toTargetPos, followAxis);
            targetPos = myPos + toTargetPos;
        }

        float distance = toTargetPos.magnitude;

        // Close enough to reach in about one frame at speedMax, or always with the default
        // infinite speed, the camera snaps to the target.
        if (distance < followSpeedMax / 33.0f)
        {
            transform.position = targetPos;
        }
        else
        {
            // Within speedMaxDistance the speed falls with the square root of the distance.
            // Example: speedMax 10, speedMaxDistance 4 and distance 1 give sqrt(0.25) × 10 = 5.
            float speedMax = distance >= followSpeedMaxDistance ? followSpeedMax : Mathf.Sqrt(distance / followSpeedMaxDistance) * followSpeedMax;

            Vector3 move = toTargetPos.normalized * speedMax * Time.deltaTime;
            // A step longer than the remaining distance lands exactly on the target instead of
            // overshooting.
            if (move.sqrMagnitude > distance * distance)
            {
                transform.position = targetPos;
            }
            else
            {
                myPos += move;
                transform.position = myPos;
            }
        }
    }
}
