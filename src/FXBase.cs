/*
 * Plays a pooled visual effect and hands it back to its factory when it ends. Awake records each
 * child sprite's starting alpha and hides the object. _Play restores those alphas and shows it
 * again. Update ends the effect when its time-to-live runs out, fading alpha over the last
 * fadeDuration seconds, or when a non-looping animation finishes.
 */
using UnityEngine;

public class FXBase : Entity {
	public FXID id;
	public FXFactory factory;

	protected Animator anim;
	protected SpriteRenderer[] rendererList;
	protected float[] alphaInitList;

	protected float ttl;
	protected const float fadeDurationDefault = 1.0f;
	protected float fadeDuration;


	protected override void Awake() {
		base.Awake();

		anim = GetComponentInChildren<Animator>();

		rendererList = GetComponentsInChildren<SpriteRenderer>();
		alphaInitList = new float[rendererList.Length];
		for (int r = 0; r < rendererList.Length; ++r) {
			alphaInitList[r] = rendererList[r].color.a;
		}

		this.gameObject.SetActive(false);
	}

	public void Play() {
		_Play(-1, -1);
	}
	/// <summary>
	/// Reuses the fade duration left by the previous play.
	/// </summary>
	public void Play(float ttl_) {
		_Play(ttl_, fadeDuration);
	}
	public void Play(float ttl_, float fadeDuration_) {
		_Play(ttl_, fadeDuration_);
	}
	protected void _Play(float ttl_, float fadeDuration_) {
		if (anim != null) {
			anim.Play(anim.GetCurrentAnimatorStateInfo(0).fullPathHash);
		}

		ttl = ttl_;
		if (fadeDuration_ >= 0.0f) {
			fadeDuration = fadeDuration_;
		} else {
			fadeDuration = fadeDurationDefault;
		}

		for (int r = 0; r < rendererList.Length; ++r) {
			Color c = rendererList[r].color;
			c.a = alphaInitList[r];
			rendererList[r].color = c;
		}

		this.gameObject.SetActive(true);
	}

	protected override void Update() {
		base.Update();

		bool isOver = false;

		// A negative ttl turns the timer off, so only a finished non-looping animation can end the
		// effect.
		if (ttl >= 0.0f) {
			ttl -= Time.deltaTime;

			if (ttl < fadeDuration) {
				for (int r = 0; r < rendererList.Length; ++r) {
					Color c = rendererList[r].color;
					// Example: with a 1 s fade and 0.25 s of ttl left, alpha is a quarter of its
					// starting value.
					c.a = (ttl / fadeDuration) * alphaInitList[r];
					rendererList[r].color = c;
				}
			}

			if (ttl <= 0.0f) {
				isOver = true;
			}
		}
		else if (anim != null) {
			if (! anim.GetCurrentAnimatorStateInfo(0).loop) {
				if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
					isOver = true;
				}
			}
		}

		if (isOver) {
			ReturnToPool();
		}
	}

	public void ReturnToPool() {
		this.gameObject.SetActive(false);
		factory.ReturnToPool(this);
	}
}
