/*
 * Decays a knockback vector by its friction factor on each ApplyAirFriction call, shrinking faster
 * once magnitude reaches 2.5; HasEnded then reports magnitude 0.1 or less.
 */
using UnityEngine;

public class ImpactVector
{
	public Vector2 impactVector;
	readonly float frictionMtp;

	public ImpactVector(Vector2 vector, float friction = 0.93f)
	{
		this.impactVector = vector;
		this.frictionMtp = friction;
	}

	public void ApplyAirFriction()
	{
		if (impactVector.magnitude > 2.5f)
		{
			impactVector *= frictionMtp;
		}
		else
		{
			impactVector *= frictionMtp * impactVector.magnitude * 0.4f;
		}
	}

	public bool HasEnded()
	{
		return impactVector.magnitude <= 0.1f;
	}
}
