/*
 * A pooled projectile that flies along its local up axis and heals the player on contact. Reset
 * turns it on and places it at a transform. Update moves it through Entity.velocity until lifeTime
 * passes or it hits, then turns it off, or destroys it when toDestroy is set.
 */
using UnityEngine;
[System.Serializable]
public class RepairBullet : UnityEngine.MonoBehaviour {
	
	public float speed = 300;
	
	public UnityEngine.Transform myTransform;
	
	public float life;
	
	public float lifeTime = 1f;
	
	public bool alive;
	
	public int healPoint = 10;
	
	public WeaponFlag flag;
	
	public Entity ent;
	
	public bool toDestroy;
	
	public UnityEngine.GameObject spark;
	
	public UnityEngine.Transform bulletGraphics;
	
	public UnityEngine.GameObject target;
	public virtual void Awake ()
	{
		myTransform = transform;
		alive = false;
		ent = GetComponent (typeof(Entity)) as Entity;
	}
	public virtual void Start ()
	{
	}
	public virtual void OnTriggerEnter (UnityEngine.Collider other)
	{
		// Heals only when the flag is Player and the collider is tagged Player, then shows a spark
		// slightly toward the camera.
		if ((flag == WeaponFlag.Player)) {
			if (other.gameObject.CompareTag ("Player")) {
				PlayerController player = PlayerController.Instance ();
				player.Heal (healPoint);
				alive = false;
				UnityEngine.Object.Instantiate (spark, (myTransform.position + new UnityEngine.Vector3 (0, 0, -0.2f)), UnityEngine.Quaternion.identity);
			}
		}
	}
	public virtual void Reset (UnityEngine.Transform t)
	{
		gameObject.SetActive (true);
		life = 0;
		alive = true;
		myTransform.position = t.position;
		myTransform.rotation = t.rotation;
	}
	public virtual void Update ()
	{
		// A dead bullet is removed on the next Update, and deactivation keeps it available for
		// Reset.
		if (!alive) {
			if (toDestroy) {
				UnityEngine.Object.Destroy (gameObject);
			} else {
				gameObject.SetActive (false);
			}
			return;
		}
		// Timing out only clears alive, so the object is turned off on the following frame.
		if ((life >= lifeTime)) {
			life = 0;
			alive = false;
		} else {
			life += TimerController.deltaTime;
		}
		ent.velocity = (myTransform.TransformDirection (UnityEngine.Vector3.up).normalized * speed);
		if ((bulletGraphics != null)) {
			// Spins the graphic at 300 degrees per second around its local z axis.
			float zAngle = bulletGraphics.localEulerAngles.z + (300 * TimerController.deltaTime);
			UnityEngine.Vector3 gAngle = bulletGraphics.localEulerAngles;
			gAngle.z = zAngle;
			bulletGraphics.localEulerAngles = gAngle;
		}
	}
}
