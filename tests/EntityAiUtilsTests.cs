// Tests the AI state machine, entities (atlas, types, buffs, triggers, sorting), utils and timers, network sync.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Engine state is static, so tests that build a scene start with World(), or with
/// TestGame.StartLevel() in the atlas test.
/// </summary>
public class EntityAiUtilsTests
{
	// A state that never finishes by itself and scores score.
	class Scored : AIState
	{
		readonly float m_score;

		public Scored(float score)
		{
			m_score = score;
		}

		/// <summary>
		/// The AI tests treat this score as a factor on the pick weight: 0 keeps a state out of
		/// random picks whatever its weight.
		/// </summary>
		public override float Evaluate()
		{
			return m_score;
		}

		public override bool IsFinished()
		{
			return false;
		}
	}

	class CountingBuff : Buff
	{
		public int starts, updates, ends;

		public CountingBuff(float duration) : base(duration)
		{
		}

		public override BUFFTYPE GetBuffType()
		{
			return BUFFTYPE.DOUBLE_SPEED;
		}

		protected override void OnStart()
		{
			starts++;
		}

		protected override void OnUpdate()
		{
			updates++;
		}

		protected override void OnEnd()
		{
			ends++;
		}
	}

	// Logs enter and exit, and one "stay" per run of stays.
	public class LogTrigger : AGenericTrigger
	{
		public List<string> log = new List<string>();

		protected override void OnEnter(Entity e, Collider2D c)
		{
			log.Add("enter " + e.name);
		}

		protected override void OnStay(Entity e, Collider2D c)
		{
			// Comparing with the last entry folds a run of stays into one, so the expected logs do
			// not depend on frame counts; the log must already hold an entry here.
			if (log[log.Count - 1] != "stay")
			{
				log.Add("stay");
			}
		}

		protected override void OnExit(Entity e, Collider2D c)
		{
			log.Add("exit " + e.name);
		}
	}

	public class TimerHost : MonoBehaviour
	{
	}

	static void World()
	{
		// The reset comes first so the type hierarchy and the WorldAtlas object belong to a fresh
		// engine; Debug output is discarded.
		Engine.Reset();
		Debug.writer = System.IO.TextWriter.Null;
		EntityTypes.initTypeHierarchy();
		new GameObject("WorldAtlas").AddComponent<WorldAtlas>();
	}

	// An Alive made from a prefab, as the game's entities are.
	static Alive MakeAlive(string name, Vector3 position, bool withAi = false)
	{
		// Components go on the prefab before Instantiate so the clone carries all of them; only
		// the clone is named, placed and returned.
		GameObject prefab = Engine.CreatePrefab(name);
		prefab.AddComponent<Rigidbody2D>();
		prefab.AddComponent<NetworkView>();
		Alive alive = prefab.AddComponent<Alive>();
		alive.acceleration = 100f;
		if (withAi)
		{
			prefab.AddComponent<AIStateMachine>();
		}
		Alive clone = Object.Instantiate(alive);
		clone.name = name;
		clone.transform.position = position;
		return clone;
	}

	static GameObject Box(string name, Vector3 position, float size, string layer = "Default")
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		return go;
	}

	static void Serialize(Alive alive, BitStream stream)
	{
		// OnSerializeNetworkView is private, so it is called through reflection with a blank
		// NetworkMessageInfo; the same call writes in the sync test and reads in Receive.
		typeof(Alive).GetMethod("OnSerializeNetworkView", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(alive, new object[] { stream, new NetworkMessageInfo() });
	}

	static void Receive(Alive remote, Vector3 position)
	{
		// Builds a packet as the owner would, position then speed (sent as 0), and feeds a reader
		// over those bytes to the remote Alive.
		BitStream written = new BitStream(true);
		written.Serialize(ref position);
		float speed = 0f;
		written.Serialize(ref speed);
		Serialize(remote, new BitStream(written));
	}

	[Serializable]
	class Score
	{
		public string player;
		public int[] lives;
	}

	//### features ##############################################

	[Fact]
	public void AI_NamedStateRunsThenItsNextState_MovesTheEntity()
	{
		World();
		Alive bot = MakeAlive("Bot", Vector3.zero, true);
		AIStateMachine ai = bot.GetComponent<AIStateMachine>();
		// The string last argument names the state after Idle; StateIdle(0.5f, 0.5f) is expected
		// to still run at 0.4 s and to have handed over by 0.9 s.
		ai.AddState(0, new StateIdle(0.5f, 0.5f), "Idle", 1, "Move");
		ai.AddState(0, new StateMoveToDir(10f, 10f, Vector2.right), "Move", 1);
		ai.SetState(0, "Idle");
		Engine.Run(0.4f);
		Assert.Equal("Idle", ai.GetCurrentStateName());
		Assert.Equal(0f, bot.transform.position.x);
		Engine.Run(0.5f);
		Assert.Equal("Move", ai.GetCurrentStateName());
		// StateMoveToDir goes along Vector2.right, so only x changes; 0.3 is a loose floor for at
		// most 0.5 s of movement.
		Assert.True(bot.transform.position.x > 0.3f);
		Assert.Equal(0f, bot.transform.position.y);
	}

	[Fact]
	public void Entities_AtlasFindsByTypeWithSubTypesAndByName()
	{
		TestGame.StartLevel();
		List<IAtlasItem> alive = new List<IAtlasItem>();
		WorldAtlas.Instance.GetByETYPE(ETYPE.ALIVE, ref alive);
		List<IAtlasItem> items = new List<IAtlasItem>();
		WorldAtlas.Instance.GetByETYPE(ETYPE.EDIBLE_ITEM, ref items);
		Assert.NotEmpty(items);
		// GetByETYPE(ALIVE) also returns sub-types, so it holds the edible items plus two other
		// ALIVE entities, but no EdibleItemSpawner.
		Assert.Equal(2 + items.Count, alive.Count);
		Assert.DoesNotContain(alive, i => i is EdibleItemSpawner);

		Microwave p2 = (Microwave)WorldAtlas.Instance.GetByName("MicrowaveP2");
		Assert.Equal(Const.PLAYER_TYPE.P2, p2.controller.playerType);
		Object.Destroy(p2.gameObject);
		// Destroy takes effect at the end of the frame, so a Step runs before the atlas is asked
		// again.
		Engine.Step();
		Assert.Null(WorldAtlas.Instance.GetByName("MicrowaveP2"));
	}

	[Fact]
	public void Utils_ObjectToBase64AndBack_StringThroughNetworkStream()
	{
		Score score = new Score { player = "P1", lives = new[] { 3, 1 } };
		Score back = Utils.StringToObject<Score>(Utils.ObjectToString(score));
		Assert.Equal("P1", back.player);
		Assert.Equal(new[] { 3, 1 }, back.lives);
		Assert.Null(Utils.StringToObject<Score>(string.Empty));

		BitStream stream = new BitStream(true);
		string sent = "Ding! 3-2-1";
		// SerializeString takes the stream by ref: on the writer it writes sent, on a reader over
		// the same bytes it fills received.
		Utils.SerializeString(ref stream, ref sent);
		BitStream reader = new BitStream(stream);
		string received = null;
		Utils.SerializeString(ref reader, ref received);
		Assert.Equal(sent, received);
	}

	[Fact]
	public void NetworkSync_OwnerWritesPositionAndSpeed_RemoteInterpolates()
	{
		World();
		Alive owner = MakeAlive("Owner", new Vector3(1f, 2f, 0f));
		owner.Speed = new Vector2(3f, 4f);
		BitStream written = new BitStream(true);
		Serialize(owner, written);
		BitStream reader = new BitStream(written);
		Vector3 position = Vector3.zero;
		float speed = 0f;
		reader.Serialize(ref position);
		reader.Serialize(ref speed);
		Assert.Equal(new Vector3(1f, 2f, 0f), position);
		// Speed (3, 4) goes out as 25 = 3² + 4², the squared length, not the length 5.
		Assert.Equal(25f, speed);

		try
		{
			Network.isClient = true;
			Alive remote = MakeAlive("Remote", Vector3.zero);
			remote.GetComponent<NetworkView>().isMine = false;
			Engine.Step();
			Assert.Equal(Vector3.zero, remote.transform.position);
			Receive(remote, Vector3.zero);
			Engine.Run(0.5f);
			Receive(remote, new Vector3(4f, 0f, 0f));
			Engine.Run(0.25f);
			// The two packets, 0.5 s apart, move 4 units, i.e. 8 units/s; 0.25 s after the second
			// the remote is at 2, and 2 s later it rests at 6 rather than going on to 18.
			Assert.Equal(2f, remote.transform.position.x, 2);
			Engine.Run(2f);
			Assert.Equal(6f, remote.transform.position.x, 2);
		}
		finally
		{
			// Network.isClient is static, so finally sets it back even when an assert fails.
			Network.isClient = false;
		}
	}

	//### AI ####################################################

	[Fact]
	public void AI_RandomPick_FollowsWeights_ZeroEvaluateNeverPicked()
	{
		World();
		AIStateMachine ai = new GameObject("AI").AddComponent<AIStateMachine>();
		// Never has the largest weight but scores 0, so it must never come up; Heavy (3) against
		// Light (1) should win 3/4 of 400 picks, about 300, and 260–340 allows ±40.
		ai.AddState(1, new Scored(0f), "Never", 100);
		ai.AddState(1, new Scored(1f), "Light", 1);
		ai.AddState(1, new Scored(1f), "Heavy", 3);
		Dictionary<string, int> picks = new Dictionary<string, int> { { "Never", 0 }, { "Light", 0 }, { "Heavy", 0 } };
		for (int i = 0; i < 400; i++)
		{
			ai.SetBehavior(1, true);
			picks[ai.GetCurrentStateName()]++;
		}
		Assert.Equal(0, picks["Never"]);
		Assert.InRange(picks["Heavy"], 260, 340);
	}

	// Evaluate scales the weight: a lone state that scores 2 is still the only candidate.
	[Fact]
	public void AI_RandomPick_LoneStateScoringAboveOne_IsAlwaysPicked()
	{
		World();
		AIStateMachine ai = new GameObject("AI").AddComponent<AIStateMachine>();
		ai.AddState(0, new Scored(1f), "Start", 1);
		ai.AddState(1, new Scored(2f), "Only", 1);
		for (int i = 0; i < 20; i++)
		{
			// Going back to behaviour 0 makes each SetBehavior(1, true) a real change, so every
			// round picks afresh.
			ai.SetState(0, "Start");
			ai.SetBehavior(1, true);
			Assert.Equal("Only", ai.GetCurrentStateName());
		}
	}

	[Fact]
	public void AI_FinishedStateGoesToItsNextBehaviour()
	{
		World();
		AIStateMachine ai = new GameObject("AI").AddComponent<AIStateMachine>();
		// The int last argument is a behaviour id, not a state name: when Wait ends, between 0.2
		// and 0.3 s, the machine moves to behaviour 2 and its state Next.
		ai.AddState(0, new StateIdle(0.2f, 0.2f), "Wait", 1, 2);
		ai.AddState(2, new Scored(1f), "Next", 1);
		ai.SetState(0, "Wait");
		Engine.Run(0.3f);
		Assert.Equal(2, ai.GetCurrentBehaviorId());
		Assert.Equal("Next", ai.GetCurrentStateName());
	}

	// With interrupt the behaviour changes at once; without, once the running state finishes.
	[Fact]
	public void AI_SetBehavior_InterruptsAtOnce_OrAfterTheStateFinishes()
	{
		World();
		AIStateMachine ai = new GameObject("AI").AddComponent<AIStateMachine>();
		ai.AddState(0, new StateIdle(0.5f, 0.5f), "Wait", 1);
		ai.AddState(3, new Scored(1f), "Other", 1);
		ai.SetState(0, "Wait");
		ai.SetBehavior(3, true);
		Assert.Equal("Other", ai.GetCurrentStateName());

		// SetState restarts the 0.5 s wait, and without interrupt the switch waits for it: still
		// Wait at 0.3 s, Other by 0.6 s.
		ai.SetState(0, "Wait");
		ai.SetBehavior(3, false);
		Engine.Run(0.3f);
		Assert.Equal("Wait", ai.GetCurrentStateName());
		Engine.Run(0.3f);
		Assert.Equal("Other", ai.GetCurrentStateName());
	}

	[Fact]
	public void AI_WanderStopsOnWall_RangeAndLineOfSight()
	{
		World();
		Alive bot = MakeAlive("Bot", Vector3.zero, true);
		bot.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one;
		AIStateMachine ai = bot.GetComponent<AIStateMachine>();
		ai.AddState(0, new StateWander(10f, 10f, 4, 5f), "Wander", 1, "Idle");
		ai.AddState(0, new StateIdle(10f, 10f), "Idle", 1);
		ai.SetState(0, "Wander");
		Engine.Run(0.2f);
		Assert.Equal("Wander", ai.GetCurrentStateName());
		// A 3-unit wall on the Wall layer dropped on the bot is expected to end the wander and
		// hand over to Idle within 0.1 s.
		Box("Wall", bot.transform.position, 3f, "Wall");
		Engine.Run(0.1f);
		Assert.Equal("Idle", ai.GetCurrentStateName());

		Entity target = Box("Target", new Vector3(5f, 10f, 0f), 1f, "EdibleItemPhysic").AddComponent<Entity>();
		Entity eye = new GameObject("Eye").AddComponent<Entity>();
		eye.transform.position = new Vector3(0f, 10f, 0f);
		// The target's centre is 5 from the eye: range 5 fails and 5.1 passes, so a distance equal
		// to the range counts as out of range.
		Assert.False(AIHelpers.IsTargetAtRange(eye, target, 5f));
		Assert.True(AIHelpers.IsTargetAtRange(eye, target, 5.1f));
		// Wall2 sits halfway along the line of sight and blocks it; with its collider disabled the
		// target is seen, and a sight limit of 4 puts the target, 5 away, out of sight again.
		GameObject wall = Box("Wall2", new Vector3(2.5f, 10f, 0f), 1f, "Wall");
		Engine.Step();
		Assert.False(AIHelpers.CanSeeTarget(eye, target, "EdibleItemPhysic", AIHelpers.DEFAULT_SIGHT_BLOCK_LAYERS));
		wall.GetComponent<BoxCollider2D>().enabled = false;
		Assert.True(AIHelpers.CanSeeTarget(eye, target, "EdibleItemPhysic", AIHelpers.DEFAULT_SIGHT_BLOCK_LAYERS));
		Assert.False(AIHelpers.CanSeeTarget(eye, target, "EdibleItemPhysic", AIHelpers.DEFAULT_SIGHT_BLOCK_LAYERS, 4f));
	}

	//### entities ##############################################

	[Fact]
	public void EntityTypes_HierarchyChecks()
	{
		EntityTypes.initTypeHierarchy();
		Assert.True(EntityTypes.isParentOf(ETYPE.BASE, ETYPE.MICROWAVE));
		Assert.True(EntityTypes.isChildOf(ETYPE.MICROWAVE, ETYPE.ALIVE));
		Assert.False(EntityTypes.isChildOf(ETYPE.MICROWAVE, ETYPE.EXPLOSION));
		Assert.False(EntityTypes.isParentOf(ETYPE.MICROWAVE, ETYPE.ALIVE));
		// isParentOf is strict, so a type is not its own parent; the isEqualOr forms accept the
		// type itself.
		Assert.False(EntityTypes.isParentOf(ETYPE.ALIVE, ETYPE.ALIVE));
		Assert.True(EntityTypes.isEqualOrParentOf(ETYPE.ALIVE, ETYPE.ALIVE));
		Assert.True(EntityTypes.isEqualOrChildOf(ETYPE.EDIBLE_ITEM, ETYPE.BASE));
		Assert.False(EntityTypes.isEqualOrChildOf(ETYPE.EXPLOSION, ETYPE.ALIVE));
	}

	[Fact]
	public void Buff_StartsUpdatesEndsAfterDuration_ResetLetsItStartAgain()
	{
		World();
		Entity entity = new GameObject("Crate").AddComponent<Entity>();
		Engine.Step();
		CountingBuff buff = new CountingBuff(1f);
		entity.AddBuff(buff);
		Assert.Equal(1, buff.starts);
		Engine.Run(0.5f);
		Assert.Same(buff, entity.GetBuff(BUFFTYPE.DOUBLE_SPEED));
		// 30 updates over 0.5 s is 60 per simulated second, and the 1 s duration has not run out
		// yet.
		Assert.Equal(30, buff.updates);
		Assert.Equal(0, buff.ends);
		Engine.Run(0.6f);
		Assert.Equal(1, buff.ends);
		Assert.Null(entity.GetBuff(BUFFTYPE.DOUBLE_SPEED));

		buff.Reset();
		entity.AddBuff(buff);
		Assert.Equal(2, buff.starts);
	}

	[Fact]
	public void Trigger_EnterStayExit_ExitOnDisableAndOnEntityDestroy()
	{
		World();
		// The 2-unit zone spans −1 to 1 on x and the box at x 5 spans 4.5 to 5.5, so it starts
		// outside and overlaps only at the origin.
		GameObject zone = Box("Zone", Vector3.zero, 2f);
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		LogTrigger trigger = zone.AddComponent<LogTrigger>();
		Entity bot = Box("Bot", new Vector3(5f, 0f, 0f), 1f).AddComponent<Entity>();
		Engine.Step();
		bot.transform.position = Vector3.zero;
		Engine.Run(0.1f);
		bot.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Step();
		Assert.Equal(new[] { "enter Bot", "stay", "exit Bot" }, trigger.log);

		trigger.log.Clear();
		bot.transform.position = Vector3.zero;
		Engine.Step();
		// Disabling the trigger logs the exit at once, with no Step, while the bot still overlaps.
		trigger.enabled = false;
		Assert.Equal(new[] { "enter Bot", "exit Bot" }, trigger.log);

		trigger.log.Clear();
		Entity other = Box("Other", Vector3.zero, 1f).AddComponent<Entity>();
		trigger.enabled = true;
		Engine.Step();
		// Only the Entity component is destroyed; the collider stays in the zone, yet the trigger
		// logs an exit for it.
		Object.Destroy(other);
		Engine.Step();
		Assert.Equal(new[] { "enter Other", "stay", "exit Other" }, trigger.log);

		// A collider with no Entity above it is ignored.
		trigger.log.Clear();
		int errors = Debug.errorCount;
		Box("Rock", Vector3.zero, 1f);
		Engine.Step();
		Assert.Empty(trigger.log);
		Assert.Equal(errors, Debug.errorCount);
	}

	[Fact]
	public void SortingOffsets_HigherOnScreenGoesBehind_IgnoredTakesNoSlot()
	{
		World();
		new GameObject("SortingOrderOffsetManager").AddComponent<SortingOrderOffsetManager>();
		GameObject low = new GameObject("Low");
		low.transform.position = new Vector3(0f, -2f, 0f);
		GameObject sprite = new GameObject("sprite");
		sprite.transform.SetParent(low.transform);
		sprite.AddComponent<SpriteRenderer>().sortingOrder = 5;
		Entity lowEntity = low.AddComponent<Entity>();
		Entity high = new GameObject("High").AddComponent<Entity>();
		high.transform.position = new Vector3(0f, 3f, 0f);
		Entity ignored = new GameObject("Ignored").AddComponent<Entity>();
		ignored.ignoreSortingOrderOffset = true;
		// Ignored, at y 0, lies between High (y 3, offset 0, behind) and Low (y −2); it takes no
		// slot, so Low gets offset 1, not 2, which adds 100 to the child sprite's own order 5,
		// giving 105.
		Engine.Run(0.05f);
		Assert.Equal(0, high.sortingOrderOffset);
		Assert.Equal(1, lowEntity.sortingOrderOffset);
		Assert.Equal(105, sprite.GetComponent<SpriteRenderer>().sortingOrder);
	}

	//### utils #################################################

	[Fact]
	public void Utils_Geometry()
	{
		Vector2 hit = Vector2.one;
		// Each segment is a start and a direction: (1, −1) plus (0, 2) runs up to (1, 1) and
		// crosses the first at (1, 0); read as two end points, the crossing would be at x = 2/3.
		Assert.True(Utils.GetLineIntersection(new Vector2(0f, 0f), new Vector2(4f, 0f), new Vector2(1f, -1f), new Vector2(0f, 2f), ref hit));
		Assert.Equal(new Vector2(1f, 0f), hit);
		// The lines y = x and x = 3 meet at (3, 3), past both segments, so the call fails and sets
		// hit to zero.
		Assert.False(Utils.GetLineIntersection(new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(3f, 0f), new Vector2(0f, 1f), ref hit));
		Assert.Equal(Vector2.zero, hit);
		Assert.False(Utils.GetLineIntersection(Vector2.zero, Vector2.right, Vector2.up, Vector2.right, ref hit));

		Assert.Equal(Mathf.PI / 2f, Utils.GetAngleInRad(Vector2.right, Vector2.up), 4);
		Assert.Equal(-Mathf.PI / 2f, Utils.GetAngleInRad(Vector2.right, Vector2.down), 4);
		// With 8 steps of π/4 ≈ 0.785, 0.9 snaps to π/4; 0 steps leaves the angle unchanged and 1
		// step maps it to 0.
		Assert.Equal(Mathf.PI / 4f, Utils.DiscretizeAngle(0.9f, 8), 4);
		Assert.Equal(0.9f, Utils.DiscretizeAngle(0.9f, 0));
		Assert.Equal(0f, Utils.DiscretizeAngle(0.9f, 1));

		float angle;
		// For speed 10 and gravity 9.8 over 10 units, sin 2θ = 9.8 · 10 / 10² = 0.98, so θ = ½
		// asin 0.98; shooting left gives π − θ, and at 20 units sin 2θ would be 1.96, out of
		// reach, so it fails with angle 0.
		Assert.True(Utils.CalculateAngleForShot(Vector2.zero, new Vector2(10f, 0f), 10f, 9.8f, false, out angle));
		Assert.Equal(0.5f * (float)Math.Asin(0.98), angle, 3);
		Assert.True(Utils.CalculateAngleForShot(Vector2.zero, new Vector2(-10f, 0f), 10f, 9.8f, false, out angle));
		Assert.Equal(Mathf.PI - 0.5f * (float)Math.Asin(0.98), angle, 3);
		Assert.False(Utils.CalculateAngleForShot(Vector2.zero, new Vector2(20f, 0f), 10f, 9.8f, false, out angle));
		Assert.Equal(0f, angle);

		Assert.Equal(5f, Utils.GetDistanceToLine(new Vector2(3f, 5f), new Vector2(-2f, 0f), new Vector2(7f, 0f)), 4);
		Assert.Equal(new Vector2(0f, -1f), Utils.GetClockwiseNormal(Vector2.right));
	}

	[Fact]
	public void Timer_OnceFiresOnce_RepeatingUntilStopped()
	{
		World();
		TimerHost host = new GameObject("Host").AddComponent<TimerHost>();
		int once = 0, repeated = 0;
		host.StartCoroutine(Timer.Start(0.5f, false, () => once++));
		Timer timer = new Timer(0.5f, true, () => repeated++);
		host.StartCoroutine(timer.Start());
		Engine.Run(0.4f);
		Assert.Equal(0, once);
		// By 1.2 s the one-shot timer has fired once and the repeating one twice.
		Engine.Run(0.8f);
		Assert.Equal(1, once);
		Assert.Equal(2, repeated);
		timer.Stop();
		Engine.Run(1f);
		// The count is taken one second after Stop, so a call already due at Stop does not fail
		// the test; the next 2 s must add none.
		int afterStop = repeated;
		Engine.Run(2f);
		Assert.Equal(afterStop, repeated);
	}
}
