/*
 * Every wait seconds, clears and reruns each InteliMapGenerator on this object and its active
 * children.
 */
using UnityEngine;

namespace InteliMap
{
	public class Example5Generation : MonoBehaviour
	{
		/// <summary>
		/// Wait time to regenerate all images from the IntelliMap generators.
		/// </summary>
		public float wait = 2f;
		private float timer = 0f;

		private void Update()
		{
			// timer - how much time we waited, wait - how much to wait
			timer += Time.deltaTime;
			// The timer is reset to zero rather than reduced by wait, so each frame's overshoot is
			// dropped and intervals run slightly longer than wait.
			if (timer > wait)
			{
				// For each generator - first clear their bounds and then generate them again
				foreach (InteliMapGenerator generator in GetComponentsInChildren<InteliMapGenerator>())
				{
					generator.ClearBounds();
					generator.StartGeneration();
				}
				// Reset our timer
				timer = 0f;
			}
		}
	}
}
