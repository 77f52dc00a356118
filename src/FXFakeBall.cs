/*
 * Launches a fading projectile effect: Init sets its velocity and facing from a direction and
 * speed, and plays its FXBase for as long as the trip takes.
 */
using UnityEngine;

public class FXFakeBall : MonoBehaviour {
	private Rigidbody2D body;

	private float distanceBeforeFade = 6.0f;
	private float distanceFade = 2.0f;

	protected void Awake() {
		body = GetComponent<Rigidbody2D>();
	}

	public void Init(Vector2 dir, float speed) {
		FXBase fxBase = GetComponent<FXBase>();
		// Example: speed 4 gives 1.5 s unfaded plus 0.5 s of fading, 8 units of travel in all.
		float duration = distanceBeforeFade / speed;
		float fadeDuration = distanceFade / speed;
		fxBase.Play(duration + fadeDuration, fadeDuration);

		body.velocity = dir * speed;

		float angle = Utils.GetAngleInRad(Vector2.right, dir) * Mathf.Rad2Deg;
		transform.eulerAngles = new Vector3(0, 0, angle);
	}
}
