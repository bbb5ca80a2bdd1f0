/*
 * Contract for objects that take an integer amount of damage.
 */
using UnityEngine;

public interface IHasHealth
{
	void TakeDamage(int damage);
}
