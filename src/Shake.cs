/*
 * Computes a decaying sine shake offset at time t, with amplitude, frequency and decay set once
 * and serialized by Unity.
 */
using UnityEngine;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


[ System.Serializable ]
public class Shake
{
	public Shake( float amplitude, float hz, float decay )
	{
		_amplitude = amplitude;
		_hz = hz;
		_decay = decay;
	}


	public float getAmplitude( float t )
	{
		float ret = Mathf.Sin( Mathf.PI * ( t * 2.0f - 1.0f ) * _hz ) * _amplitude;
		// The decay part grows with t; once it outweighs the wave, the result becomes zero rather
		// than changing sign.
		float minus = ret * _decay * t;
		if ( Mathf.Abs( ret ) < Mathf.Abs( minus ) )
		{
			ret = 0.0f;
		}
		else
		{
			ret -= minus;
		}

		return ret;
	}


	[UnityEngine.SerializeField]
	float _amplitude;
	[UnityEngine.SerializeField]
	float _hz;
	[UnityEngine.SerializeField]
	float _decay;
}
