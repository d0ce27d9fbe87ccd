/*
 * Each frame, the tint alpha rises from 0 to 0.5 and falls back, taking Duration seconds each way.
 */
using UnityEngine;

public class KyBlink : MonoBehaviour
{
	public float Duration = 2.0f;

	void Update ()
	{
		Color c = this.renderer.material.GetColor("_TintColor");
		c.a = Mathf.PingPong(Time.time, Duration) / (2 * Duration);
		this.renderer.material.SetColor("_TintColor", c);
	}
}
