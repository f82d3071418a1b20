/*
 * Smooths a stream of values with one second-order low-pass filter per channel. Each channel keeps
 * its own two state values, so values must be fed in order and one filter object must serve one
 * stream. The Vector3 overload needs three channels and the float overload needs one.
 */
using UnityEngine;

public class BiquadFilter
{
	private class BiquadFilterInstance
	{
		private float Fc = 0.5f; // Fc in HZ / (Fs value is not integrated here) 

		private float Q = 0.707f; // 너비

		private float a0;
		private float a1;
		private float a2;
		private float b1;
		private float b2;
		private float z1;
		private float z2;

		public BiquadFilterInstance(float fc)
		{
			Fc = fc;
			calcBiquad();
		}

		/// <summary>
		/// Transposed direct form II: z1 and z2 start at zero, so the first outputs rise from zero
		/// toward the input.
		/// </summary>
		public float process(float v)
		{
			var output = v * a0 + z1;
			z1 = v * a1 + z2 - b1 * output;
			z2 = v * a2 - b2 * output;

			return output;
		}

		public void calcBiquad()
		{
			float norm;
			float K = Mathf.Tan(Fc);
			norm = 1 / (1 + K / Q + K * K);
			a0 = K * K * norm;
			a1 = 2 * a0;
			a2 = a0;
			b1 = 2 * (K * K - 1) * norm;
			b2 = (1 - K / Q + K * K) * norm;
		}

	}

	BiquadFilterInstance[] inst;

	public BiquadFilter(float Fc, int dimensions)
	{
		inst = new BiquadFilterInstance[dimensions];
		for (int i = 0; i < dimensions; i++)
		{
			inst[i] = new BiquadFilterInstance(Fc);
		}
	}

	public float update(float i)
	{
		if (inst.Length != 1) return 0;
		return inst[0].process(i);
	}

	public Vector3 update(Vector3 v)
	{
		if (inst.Length != 3) return v;
		return new Vector3
		{
			x = inst[0].process(v.x),
			y = inst[1].process(v.y),
			z = inst[2].process(v.z),
		};
	}
}
