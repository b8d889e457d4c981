/*
 * Camera controller for the demo: WASD pans, R clears and regenerates every listed generator, and
 * F toggles the ui object.
 */
using UnityEngine;

namespace InteliMap
{
	// Requires camera for movement
	[RequireComponent(typeof(Camera))]
	public class Examples168Controller : MonoBehaviour
	{
		public InteliMapGenerator[] schematics;
		public GameObject ui;
		
		public float speed;

		private Camera cam;

		public void Start()
		{
			cam = GetComponent<Camera>();
		}

		public void LateUpdate()
		{
			// Movement controls, each is adjusted for camera size
			if (Input.GetKey(KeyCode.W))
				cam.transform.position += Vector3.up * speed * cam.orthographicSize * Time.deltaTime;
			// Keys add up, so holding W and D together moves diagonally about 1.41 times as fast
			// as a single key.
			if (Input.GetKey(KeyCode.A))
				cam.transform.position += Vector3.left * speed * cam.orthographicSize * Time.deltaTime;
			if (Input.GetKey(KeyCode.S))
				cam.transform.position += Vector3.down * speed * cam.orthographicSize * Time.deltaTime;
			if (Input.GetKey(KeyCode.D))
				cam.transform.position += Vector3.right * speed * cam.orthographicSize * Time.deltaTime;

			// GetKeyDown fires once per press, so holding R does not regenerate every frame.
			if (Input.GetKeyDown(KeyCode.R))
			{
				foreach (InteliMapGenerator generator in schematics)
				{
					generator.ClearBounds();
					generator.StartGeneration();
				}
			}

			if (Input.GetKeyDown(KeyCode.F))
			{
				ui.SetActive(!ui.activeSelf);
			}
		}
	}
}
