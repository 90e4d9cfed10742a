/*
 * Keeps an exponential average of frame time, moving 10% toward each new delta, and formats it
 * into a static milliseconds-and-fps string.
 */
using UnityEngine;

	public class FPSDisplay : MonoBehaviour {
		public static string fpsString;

		float deltaTime;
		float msec;
		float fps;

		void Update_ () {
			deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
			msec = deltaTime * 1000.0f;
			fps = 1.0f / deltaTime;
			fpsString = System.String.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		}
		void OnGUI_ () {
			GUI.Label(new Rect(0, 0, 300, 30), fpsString);

		}
}
