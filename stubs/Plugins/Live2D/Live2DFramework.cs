// Stand-in for the Live2D Cubism 2 Unity framework (BaseModelUnity, L2D*, AccelHelper): state only.
// Motions end after their length on the engine's clock; L2DMatrix44 and L2DTargetPoint do their
// arithmetic; nothing is drawn.
using System;
using System.Collections.Generic;
using live2d;
using UnityEngine;

public class BaseModelUnity : MonoBehaviour
{
	public const string PARAM_ANGLE_X = "PARAM_ANGLE_X";
	public const string PARAM_ANGLE_Y = "PARAM_ANGLE_Y";
	public const string PARAM_ANGLE_Z = "PARAM_ANGLE_Z";
	public const string PARAM_BODY_X = "PARAM_BODY_X";
	public const string PARAM_BREATH = "PARAM_BREATH";
	public const string PARAM_EYE_BALL_X = "PARAM_EYE_BALL_X";
	public const string PARAM_EYE_BALL_Y = "PARAM_EYE_BALL_Y";
	public const string PARAM_MOUTH_OPEN_Y = "PARAM_MOUTH_OPEN_Y";

	protected Live2DModelUnity live2DModel;
	protected L2DMotionManager mainMotionManager;
	protected L2DMotionManager expressionManager;
	protected Dictionary<string, AMotion> expressions;
	protected L2DEyeBlink eyeBlink;
	protected L2DPhysics physics;
	protected L2DPose pose;
	protected bool initialized, updating, lipSync;
	protected float lipSyncValue, accelX, accelY, accelZ, dragX, dragY;
	protected long startTimeMSec;

	public virtual void Awake()
	{
		mainMotionManager = new L2DMotionManager();
		expressionManager = new L2DMotionManager();
		expressions = new Dictionary<string, AMotion>();
		startTimeMSec = UtSystem.getUserTimeMSec();
	}

	public bool isInitialized() { return initialized; }

	public void setDrag(float x, float y)
	{
		dragX = x;
		dragY = y;
	}

	public void setAccel(float x, float y, float z)
	{
		accelX = x;
		accelY = y;
		accelZ = z;
	}

	public void setLipSyncValue(float value) { lipSyncValue = value; }
}

public class AccelHelper
{
	Vector3 current, accel;

	public void setCurAccel(Vector3 value) { current = value; }
	public void update() { accel = current; }
	public float getAccelX() { return accel.x; }
	public float getAccelY() { return accel.y; }
	public float getAccelZ() { return accel.z; }
}

// Plays motions by priority. A motion ends after its length on the engine's clock (a looping one
// never does); a new motion ends the ones before it.
public class L2DMotionManager
{
	class Entry
	{
		public int no;
		public AMotion motion;
		public long startMSec;
		public bool Finished(long now) { return !motion.loop && motion.durationMSec >= 0 && now - startMSec >= motion.durationMSec; }
	}

	readonly List<Entry> playing = new List<Entry>();
	int nextNo, currentPriority, reservePriority;

	public int getCurrentPriority() { return currentPriority; }
	public void setReservePriority(int priority) { reservePriority = priority; }

	// Books the next motion; refused while one of the same or a higher priority plays or is booked.
	public bool reserveMotion(int priority)
	{
		if (priority <= reservePriority || priority <= currentPriority) return false;
		reservePriority = priority;
		return true;
	}

	public int startMotionPrio(AMotion motion, int priority)
	{
		if (priority == reservePriority) reservePriority = 0;
		currentPriority = priority;
		return startMotion(motion, false);
	}

	public int startMotion(AMotion motion, bool autoDelete)
	{
		playing.Clear();
		playing.Add(new Entry { no = ++nextNo, motion = motion, startMSec = UtSystem.getUserTimeMSec() });
		return nextNo;
	}

	public bool isFinished()
	{
		long now = UtSystem.getUserTimeMSec();
		return playing.TrueForAll(e => e.Finished(now));
	}

	public bool isFinished(int no)
	{
		long now = UtSystem.getUserTimeMSec();
		return playing.TrueForAll(e => e.no != no || e.Finished(now));
	}

	// True while a motion plays; once none does, the priority drops back to 0.
	public bool updateParam(ALive2DModel model)
	{
		long now = UtSystem.getUserTimeMSec();
		playing.RemoveAll(e => e.Finished(now));
		if (playing.Count == 0) currentPriority = 0;
		return playing.Count > 0;
	}
}

public class L2DExpressionMotion : AMotion
{
	public static L2DExpressionMotion loadJson(byte[] bytes) { return new L2DExpressionMotion(); }
}

// Blinking, physics and pose only move what is drawn.
public class L2DEyeBlink
{
	public void updateParam(ALive2DModel model) { }
}

public class L2DPhysics
{
	public static L2DPhysics load(char[] json) { return new L2DPhysics(); }
	public void updateParam(ALive2DModel model) { }
}

public class L2DPose
{
	public static L2DPose load(char[] json) { return new L2DPose(); }
	public void updateParam(ALive2DModel model) { }
}

// A 4x4 matrix kept column by column (as Unity's Matrix4x4 indexes it); the mult* calls apply
// their step after the matrix's own.
public class L2DMatrix44
{
	protected float[] tr = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

	public float[] getArray() { return tr; }
	public float getScaleX() { return tr[0]; }
	public float getScaleY() { return tr[5]; }

	public void scale(float x, float y)
	{
		tr[0] = x;
		tr[5] = y;
	}

	public void translate(float x, float y)
	{
		tr[12] = x;
		tr[13] = y;
	}

	public void translateX(float x) { tr[12] = x; }
	public void translateY(float y) { tr[13] = y; }

	public void multScale(float x, float y, float z) { tr = Mul(new float[] { x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1 }, tr); }
	public void multTranslate(float x, float y, float z) { tr = Mul(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1 }, tr); }

	static float[] Mul(float[] a, float[] b)
	{
		float[] r = new float[16];
		for (int col = 0; col < 4; col++)
			for (int row = 0; row < 4; row++)
				for (int k = 0; k < 4; k++) r[col * 4 + row] += a[k * 4 + row] * b[col * 4 + k];
		return r;
	}
}

// A point (the face's direction) that follows the point given to Set as a face turns: it speeds
// up to a top speed and slows down so as to stop on the point, timed by the engine's clock.
public class L2DTargetPoint
{
	const float MaxSpeed = 5f;			// units a second
	const float TimeToMaxSpeed = 0.15f;	// seconds
	float targetX, targetY, x, y, vx, vy;
	long lastMSec = -1;

	public void Set(float x, float y)
	{
		targetX = x;
		targetY = y;
	}

	public float getX() { return x; }
	public float getY() { return y; }

	public void update()
	{
		long now = UtSystem.getUserTimeMSec();
		float dt = lastMSec < 0 ? 0f : (now - lastMSec) / 1000f;
		lastMSec = now;
		float dx = targetX - x, dy = targetY - y;
		float d = (float)Math.Sqrt(dx * dx + dy * dy);
		if (d == 0f || dt <= 0f) return;
		float accel = MaxSpeed / TimeToMaxSpeed;
		// The speed wanted: the top speed, or less where it must brake to stop on the point.
		float speed = Math.Min(MaxSpeed, (float)Math.Sqrt(2f * accel * d));
		float ax = speed * dx / d - vx, ay = speed * dy / d - vy;
		float a = (float)Math.Sqrt(ax * ax + ay * ay);
		if (a > accel * dt) {
			ax *= accel * dt / a;
			ay *= accel * dt / a;
		}
		vx += ax;
		vy += ay;
		if ((float)Math.Sqrt(vx * vx + vy * vy) * dt >= d) {
			x = targetX;
			y = targetY;
			vx = vy = 0f;
		} else {
			x += vx * dt;
			y += vy * dt;
		}
	}
}
