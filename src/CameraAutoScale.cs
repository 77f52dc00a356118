/*
 * Keeps the camera at a fixed aspect ratio by shrinking and centring its viewport rect, which
 * leaves bars either at the sides or at the top and bottom. Start applies it, and Update reapplies
 * it whenever the screen ratio changes.
 */
using UnityEngine;

public class CameraAutoScale : MonoBehaviour
{

    private float currentAppliedRatio;
    public Vector2 aspectRatio = new Vector2(16.0f, 9.0f);


    void Start()
    {
        ApplyAspectRatio();
    }

    void ApplyAspectRatio()
    {
        float aspectRatioDisplay = (float)Screen.width / Screen.height;
        currentAppliedRatio = aspectRatioDisplay;
        float reductionRatio = aspectRatioDisplay / (aspectRatio.x / aspectRatio.y);

        Camera camera = GetComponent<Camera>();

        // A 16:9 target on a 4:3 screen gives 1.333 / 1.778 = 0.75, so the height is 0.75 and y is
        // 0.125, with bars at top and bottom.
        if (reductionRatio < 1)
        {
            Rect tmp = camera.rect;
            tmp.width = 1;
            tmp.height = reductionRatio;
            tmp.x = 0;
            tmp.y = (1f - reductionRatio) / 2f;

            camera.rect = tmp;
        }
        else
        {
            // A 21:9 screen gives 2.333 / 1.778 ≈ 1.31, so the width is ≈ 0.76 and x is ≈ 0.12,
            // with bars left and right.
            float enlargeRatio = 1f / reductionRatio;

            Rect tmp = camera.rect;
            tmp.width = enlargeRatio;
            tmp.height = 1;
            tmp.x =  (1f - enlargeRatio) / 2f;
            tmp.y = 0;

            camera.rect = tmp;
        }
    }
    
    void Update()
    {
        // IF ASPECT RATIO CHANGE
        if ((float)Screen.width / Screen.height != currentAppliedRatio)
        {
            ApplyAspectRatio();
        }
    }
}
