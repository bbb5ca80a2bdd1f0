/*
 * Exposes an inspector-set damage amount, 20 by default, through IDealDamage.
 */
using UnityEngine;

public class DamageDealer : MonoBehaviour, IDealDamage
{
	[SerializeField]
	private int _damage = 20;
	public int Damage{
		get{ return _damage; }
	}
}
