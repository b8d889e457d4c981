/*
 * Moves the object along (1, 0.5) and returns it to start once it is past end on both x and y.
 */
using UnityEngine;

namespace InteliMap
{
	public class Example7Movement : MonoBehaviour
	{
		public Vector3 start;
		public Vector3 end;

		public float speed;

		// Vector to move
		private static Vector3 move = new Vector3(1f, 0.5f);

		public void LateUpdate()
		{
			// Translate position in a direct direction by speed
			transform.position += move * speed * Time.deltaTime;

			// Check if we reached or end and go back to the start
			if (transform.position.x > end.x && transform.position.y > end.y)
			{
				// Both axes must pass end; past only one, the object keeps moving.
				transform.position = start;
			}
		}
	}
}
