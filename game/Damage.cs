using UnityEngine;
using UnityEngine.UI;

public class Damage : MonoBehaviour, IHasHealth {
	public int CurrentHP;
	[Range(0, 10000)]
	public int HP = 100;

	public Slider healthBarSlider;
	public GameObject DeathReplacer;
	bool dead;
  
  // Use this for initialization
  void Start () {
		CurrentHP = HP;

		if(healthBarSlider != null) {
			healthBarSlider.maxValue = HP;
			healthBarSlider.value = CurrentHP;
		}
	}

	// Update is called once per frame
	void Update () {
		}

	public void TakeDamage(int damage) {
		CurrentHP -= damage;

		if(healthBarSlider != null) {
			healthBarSlider.value = CurrentHP;
		}

		// CurrentHP is never clamped, so an overshooting hit still counts and leaves it negative;
		// death comes once, though Destroy waits for the end of the frame.
		if(CurrentHP <= 0 && !dead) {
			dead = true;
			if(gameObject.tag == "Boat") {
				Application.Quit();
			}
			else {
				if(DeathReplacer != null) {
					GameObject.Instantiate(DeathReplacer, transform.position, transform.rotation);
				}

				GameObject.Destroy(gameObject);
			}
		}
	}

	public void OnCollisionEnter(Collision collision){
		if(collision.gameObject.layer == LayerMask.NameToLayer("DamageDealer")) {
			DamageDealer dealer = collision.gameObject.GetComponent<DamageDealer>();

			if(dealer != null) {
				// The dealer's Damage multiplies the impact magnitude, so an impact of 2.5 with
				// Damage 4 gives 10.
				int damage = Mathf.RoundToInt(collision.impactForceSum.magnitude * dealer.Damage);
				TakeDamage(damage);
			}
			else {
				// Without a DamageDealer component, the raw impact magnitude is the damage.
				TakeDamage(Mathf.RoundToInt(collision.impactForceSum.magnitude));
			}
		}
	}
}
