/*
 * Grows a gauge sprite's height each frame by Acceleration per second, or shrinks it when Decrese
 * is set, keeping the rate within 0 to 1. UpdateSpeed sets the height to rate times GaugeLength
 * (0.5 gives 110) and publishes it as the "gauge" variable.
 */
using UnityEngine;

public class KyGuage : KyScriptObject
{
	public SpriteSimple GaugeSprite = null;

	public float DefaultGuageRate = 0.5f;

	public float Acceleration = 0.2f;

	public float GaugeLength = 220.0f;

	public bool Decrese = false;

	float mSpeed = 0.0f;

	bool mEnabled = true;

	protected override void Start()
	{
		base.Start ();
		mScriptDriven = true;
		UpdateSpeed (DefaultGuageRate);
	}

	protected override void UpdateCore()
	{
		if (!mEnabled)
			return;

		float delta = mSpeed;
		if (Decrese)
			delta -= Acceleration * DeltaTime;
		else
			delta += Acceleration * DeltaTime;

		delta = Mathf.Clamp01 (delta);
		if (delta != mSpeed)
			UpdateSpeed (delta);
	}

	void UpdateSpeed(float speed)
	{
		mSpeed = speed;
		Vector2 v = GaugeSprite.Size;
		v.y = mSpeed * GaugeLength;
		GaugeSprite.Size = v;
		GaugeSprite.UpdateAll ();
		CommandManager.SetVariable ("gauge", v.y);
	}
}
