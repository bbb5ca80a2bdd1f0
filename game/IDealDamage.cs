using UnityEngine;

/// <summary>
/// An interface for objects that can cause damage to others
/// </summary>
public interface IDealDamage
{
	/// <summary>
	/// Amount applied to a target's health.
	/// </summary>
	int Damage { get; }
}
