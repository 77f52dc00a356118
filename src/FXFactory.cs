/*
 * Keeps a pool of effect instances for each id, built from configured prefabs. Awake fills the
 * pools. PlayFX takes an idle instance, creates a new one, or applies the pool's overflow rule,
 * then moves the instance to the played list. Effects come back through ReturnToPool when FXBase
 * finishes. A returned instance stays idle only while the idle list is under sizeMax; past that it
 * is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXFactory : MonoBehaviour {
	public static FXFactory Instance = null;

	// VARIABLES //
	[System.Serializable]
	public class PoolInfo {
		public FXID id;
		public GameObject prefab;
		public int sizeMin = 1;
		public int sizeMax = 100;
		public OVERFLOW_OP overflowOp = OVERFLOW_OP.REUSE_OLDEST;
	}
	public GameObject fxParentNode;
	public List<PoolInfo> fxPoolInfoList = new List<PoolInfo>();
	private Dictionary<FXID, PoolInfo> fxPoolInfoDict = new Dictionary<FXID, PoolInfo>();
	public enum OVERFLOW_OP {
		CANCEL,
		REUSE_OLDEST,
		CREATE_AND_DESTROY,
	}
	private Dictionary<FXID, List<FXBase>> fxPoolDict = new Dictionary<FXID, List<FXBase>>();
	private Dictionary<FXID, List<FXBase>> fxPlayedDict = new Dictionary<FXID, List<FXBase>>();


	// INIT //
	void Awake() {
		Instance = this;

		InitPool();
	}
	/// <summary>
	/// Destroys every effect in both lists and empties all three dictionaries; only InitPool,
	/// called from Awake, fills them again.
	/// </summary>
	public void Reset() {
		ClearFxDictionnary(fxPoolDict);
		ClearFxDictionnary(fxPlayedDict);

		fxPoolInfoDict.Clear();
	}

	void InitPool() {
		foreach (PoolInfo info in fxPoolInfoList) {
			// A duplicate id in fxPoolInfoList makes Dictionary.Add throw.
			fxPoolInfoDict.Add(info.id, info);

			var fxList = new List<FXBase>(info.sizeMax);
			fxPoolDict.Add(info.id, fxList);
			for (int i = 0; i < info.sizeMin; ++i) {
				fxList.Add(InstanciateFx(info));
			}

			fxPlayedDict.Add(info.id, new List<FXBase>());
		}
	}

	void ClearFxDictionnary(Dictionary<FXID, List<FXBase>> fxDict) {
		// - DESTROY FX - //
		foreach (KeyValuePair<FXID, List<FXBase>> pair in fxDict) {
			foreach (FXBase fx in pair.Value) {
				// Unity treats destroyed objects as equal to null, so effects that are already
				// gone are skipped.
				if (null != fx) {
					Destroy(fx.gameObject);
				}
			}
		}

		fxDict.Clear();
	}


	// PLAY //
	public GameObject PlayFX(FXID id, Vector2 pos, float ttl = -1, float fadeDuration = -1) {
		if (id == FXID.UNDEFINED) {
			return null;
		}

		FXBase fx = null;

		PoolInfo info = fxPoolInfoDict[id];

		if(fxPoolDict[id].Count > 0) {
			fx = fxPoolDict[id][0];
			fxPoolDict[id].Remove(fx);
		}
		else if(fxPlayedDict[id].Count < info.sizeMax) {
			fx = InstanciateFx(info);
		}
		else {
			// poool part is empty and already played items exceed Pool size
			switch(info.overflowOp) {
			case OVERFLOW_OP.CANCEL:
				fx = null;
				break;

			case OVERFLOW_OP.CREATE_AND_DESTROY:
				fx = InstanciateFx(info);
				break;

			case OVERFLOW_OP.REUSE_OLDEST:
				// The played list grows in play order, so index 0 is the oldest running effect; it
				// is restarted and re-added at the end.
				fx = fxPlayedDict[id][0];
				fxPlayedDict[id].Remove(fx);
				break;
			}
		}

		if (fx != null) {
			// Scale and rotation are reset from the prefab on every play, and position is set in
			// world space.
			fx.transform.localScale = info.prefab.transform.localScale;
			fx.transform.localRotation = info.prefab.transform.localRotation;
			fx.transform.position = pos;
			fx.Play(ttl, fadeDuration);
			fxPlayedDict[id].Add(fx);
			return fx.gameObject;
		}

		return null;
	}

	FXBase InstanciateFx(PoolInfo info) {
		if(info.prefab == null) {
			return null;
		}

		GameObject go = Instantiate(info.prefab);
		// On an active instance, adding FXBase runs its Awake, which hides the new effect until
		// Play.
		FXBase fx = go.AddComponent<FXBase>();
		fx.id = info.id;
		fx.factory = this;
		if (null != fxParentNode) {
			fx.transform.parent = fxParentNode.transform;
		}
		return fx;
	}

	// UN-PLAY //
	public void ReturnToPool(FXBase fx) {
		// Effects that are not in the played list, such as ones already returned, are ignored.
		if(!fxPlayedDict[fx.id].Contains(fx)) {
			return;
		}

		fxPlayedDict[fx.id].Remove(fx);
		if(fxPoolDict[fx.id].Count < fxPoolInfoDict[fx.id].sizeMax) {
			fxPoolDict[fx.id].Add(fx);
		}
		else {
			Destroy(fx.gameObject);
		}
	}
 }
