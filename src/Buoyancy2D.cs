using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The water: keeps the bodies that fall into its trigger and pushes them up.
/// </summary>
public class Buoyancy2D : MonoBehaviour
{
	[SerializeField]
	private float upForce = 10;

	private List<Rigidbody2D> bodies = new List<Rigidbody2D>();

	void OnTriggerEnter2D(Collider2D other)
	{
		Rigidbody2D body = other.GetComponent<Rigidbody2D>();
		if (body != null && !bodies.Contains(body))
		{
			bodies.Add(body);
		}
	}

	void FixedUpdate()
	{
		foreach (Rigidbody2D body in bodies)
		{
			body.AddForce(new Vector2(0, upForce));
		}
	}

	public void Remove(GameObject obj)
	{
		bodies.Remove(obj.GetComponent<Rigidbody2D>());
	}
}
