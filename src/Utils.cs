/*
 * Static helpers for 2D geometry, projectile aiming, estimating collision points, object
 * serialization and scene paths. Both byte-array helpers share one BinaryFormatter. ObjectToString
 * and StringToObject add Base64 text on top of them, with null mapped to an empty string and back.
 * SerializeString both reads and writes through a BitStream, depending on the stream's direction.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class Utils
{
	private static BinaryFormatter _objToByteBinFormatter = new BinaryFormatter();

	/// <summary>
	/// For (1,0), the clockwise normal is (0,-1) and the counter-clockwise normal is (0,1).
	/// </summary>
	public static Vector2 GetClockwiseNormal(Vector2 vec)
	{
		return new Vector2(vec.y, -vec.x);
	}

	public static Vector2 GetCounterClockwiseNormal(Vector2 vec)
	{
		return new Vector2 (-vec.y, vec.x);
	}

	/// <summary>
	/// Treats p0+v0 and p1+v1 as bounded segments, so both parameters t and u must lie in 0..1.
	/// When the cross product is zero or the parameters fall outside that range, the out vector is
	/// set to zero and false is returned.
	/// </summary>
	public static bool GetLineIntersection(Vector2 p0, Vector2 v0, Vector2 p1, Vector2 v1, ref Vector2 outIntersection)
	{
		if (v0.x * v1.y - v1.x * v0.y != 0) //Let's check that vectors are not paralels
		{
			//@see http://en.wikipedia.org/wiki/Line-line_intersection
			float t = (-v0.y * (p0.x - p1.x) + v0.x * (p0.y - p1.y)) / (v0.x * v1.y - v1.x * v0.y);
			float u = ( v1.x * (p0.y - p1.y) - v1.y * (p0.x - p1.x)) / (v0.x * v1.y - v1.x * v0.y);
			if (t >= 0 && t <= 1 && u >= 0 && u <= 1) //Let's check that our intersection point is within both vectors
			{
				outIntersection.x = p0.x + u * v0.x;
				outIntersection.y = p0.y + u * v0.y;
				return true;
			}
		}

		outIntersection.x = 0;
		outIntersection.y = 0;

		return false;
	}

	public static byte[] ObjectToByteArray<T>(T obj) where T : class
	{
		if (obj == null)
			return null;

		MemoryStream mStream = new MemoryStream();
		_objToByteBinFormatter.Serialize(mStream, obj);
		return mStream.ToArray();
	}

	public static T ByteArrayToObject<T>(byte[] arrBytes) where T : class
	{
		var memStream = new MemoryStream();
		memStream.Write(arrBytes, 0, arrBytes.Length);
		memStream.Seek(0, SeekOrigin.Begin);

		return (T)_objToByteBinFormatter.Deserialize(memStream);
	}

	public static string ObjectToString<T>(T obj) where T : class
	{
		byte[] bytes = ObjectToByteArray<T>(obj);
		return (null == bytes) ? string.Empty : System.Convert.ToBase64String(bytes);
	}

	public static T StringToObject<T>(string str) where T : class
	{
		// Only the exact empty string maps to null, matching ObjectToString; any other text must
		// be valid Base64.
		if(str == string.Empty)
		{
			return null;
		}

		byte[] bytes = System.Convert.FromBase64String(str);
		return ByteArrayToObject<T>(bytes);
	}

	/// <summary>
	/// The same call writes or reads. When writing, it sends the length and then each char. When
	/// reading, it reads the length and rebuilds the string char by char, so both sides must call
	/// it at the same point in their order.
	/// </summary>
	public static void SerializeString(ref BitStream _stream, ref string _toStream)
	{
		char c = '0';
		int length = 0;

		if (_stream.isWriting)
		{
			length = _toStream.Length;
			_stream.Serialize(ref length);
			for (int i = 0; i < length; i++)
			{
				c = _toStream[i];
				_stream.Serialize(ref c);
			}
		}
		else
		{
			_stream.Serialize(ref length);
			_toStream = string.Empty;
			for (int i = 0; i < length; i++)
			{
				_stream.Serialize(ref c);
				_toStream += c;
			}
		}

	}

	public static float GetAngleInRad(Vector2 from, Vector2 to)
	{
		// Vector2.Angle gives an unsigned angle in degrees, and the sign of the 2D cross product
		// makes clockwise turns negative. For example, (1,0) to (0,-1) gives -PI/2.
		return Vector2.Angle (from, to) * Mathf.Deg2Rad * ((from.x * to.y - from.y * to.x) >= 0 ? 1 : -1);
	}

	/// <summary>
	/// Starts at the collider's world centre, with the offset scaled by the absolute lossy scale.
	/// It then moves against the normal by 0.51 of the scaled size, just past the edge. For a
	/// purely horizontal or vertical normal, positionOnEdge slides the point along that edge.
	/// Example: size (2,1), scale 1, normal (1,0), default 0.5 gives x -1.02 and y unchanged.
	/// </summary>
	public static Vector2 EstimateCollisionPosition(Vector2 normal_, BoxCollider2D collisionBox_, float positionOnEdge = 0.5f)
	{
		Vector2 result = collisionBox_.transform.position;
		Vector3 colliderScale = collisionBox_.transform.lossyScale;
		result.x += collisionBox_.offset.x * Mathf.Abs (colliderScale.x);
		result.y += collisionBox_.offset.y * Mathf.Abs (colliderScale.y);

		if(normal_.x != 0)
		{
			result.x -= (normal_.x > 0 ? 1 : -1) * collisionBox_.size.x * Mathf.Abs (colliderScale.x) * 0.51f;

			if(normal_.y == 0)
			{
				result.y += collisionBox_.size.y * Mathf.Abs (colliderScale.y) * (0.5f - positionOnEdge);
			}
		}

		if(normal_.y != 0)
		{
			if(normal_.x == 0)
			{
				result.x += collisionBox_.size.x * Mathf.Abs (colliderScale.x) * (0.5f - positionOnEdge);
			}

			result.y -= (normal_.y > 0 ? 1 : -1) * collisionBox_.size.y * Mathf.Abs (colliderScale.y) * 0.51f;
		}
		return result;
	}

	public static bool IsNetworkActive 
	{ 
		get 
		{ 
			return Network.isClient || Network.isServer;
		} 
	}

	/// <summary>
	/// Solves tan θ = (v² ± √(v⁴ − g(g·x² + 2·y·v²))) / (g·x). A negative discriminant returns
	/// false with result 0. Targets to the left are solved as if mirrored and reflected back with
	/// PI − θ. Example: force 10, gravity 10, target (10,0) gives a zero root and PI/4.
	/// </summary>
	public static bool CalculateAngleForShot(Vector2 origin, Vector2 target, float force, float gravity, bool highestPath, out float result)
	{
		Vector2 d = target - origin;
		bool invertedResult = false;

		if (d.x < 0)
		{
			d.x *= -1;
			invertedResult = true;
		}

		float v2 = force * force;
		float underSquareRoot = Mathf.Pow(force, 4) - gravity * ( gravity * d.x * d.x + 2 * d.y * force * force );
		float denominator = gravity * d.x;

		if (underSquareRoot < 0)
		{
			result = 0;
			return false;
		}
		
		float squareRoot = Mathf.Sqrt( underSquareRoot );
		float result1 = Mathf.Atan( (v2 + squareRoot) / denominator);
		float result2 = Mathf.Atan( (v2 - squareRoot) / denominator);
		
		if (highestPath) 
		{ 
			result = Mathf.Max (result1, result2);
		} 
		else 
		{ 
			result = Mathf.Min (result1, result2);
		}

		if (invertedResult)
		{
			result = -result + Mathf.PI;
		}

		return true;
	}
	
	public static float DiscretizeAngle(float angle, int step)
	{
		if(step <= 0)
			return angle;
		// Rounds to the nearest of step directions around the circle. For example, step 8 rounds
		// to the nearest PI/4.
		return Mathf.Floor ((angle + Mathf.PI / step) * (step / 2f) / Mathf.PI) * Mathf.PI / (step / 2f);
	}
	
	/// <summary>
	/// Takes dir's signed angle from the x axis, shifts it by a random amount within ±angleRange
	/// radians and returns a unit vector, so the input length is not kept.
	/// </summary>
	public static Vector2 AddRandomAngleToDirection(Vector2 dir, float angleRange)
	{
		float radAngle = GetAngleInRad (Vector2.right, dir);
		radAngle += Random.Range (-angleRange, angleRange);
		dir.x = Mathf.Cos (radAngle);
		dir.y = Mathf.Sin (radAngle);
		return dir;
	}

	/// <summary>
	/// Writes the line as a·x + b·y + c = 0. For point (0,1) and dir (1,0) this gives a=0, b=-1,
	/// c=1, which is y = 1.
	/// </summary>
	public static void GetLineEquation(Vector2 point, Vector2 dir, out float a, out float b, out float c)
	{
		a = dir.y;
		b = -dir.x;
		c = point.y * dir.x - point.x * dir.y;
	}

	public static float GetDistanceToLine(Vector2 point, Vector2 linePoint, Vector2 lineDir)
	{
		float a, b, c;
		GetLineEquation (linePoint, lineDir, out a, out b, out c);
		return GetDistanceToLine (point, a, b, c);
	}

	public static float GetDistanceToLine(Vector2 point, float a, float b, float c)
	{
		// Example: the point (3,4) against y = 1 gives |−4+1|/1 = 3.
		return Mathf.Abs (a*point.x + b*point.y + c) / Mathf.Sqrt (a*a + b*b);
	}

	/// <summary>
	/// Walks up parent links to the root, adding each name in front, so child B under A yields
	/// "/A/B".
	/// </summary>
	public static string GetGameObjectPath(GameObject obj)
	{
		string path = "/" + obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = "/" + obj.name + path;
		}
		return path;
	}
}
