// Stand-in for Unity's Time (UnityEngine): deterministic simulated time, 1/60 s a frame.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : (float)(Engine.FrameDt * timeScale); } }
		public static float unscaledDeltaTime { get { return (float)Engine.FrameDt; } }
		public static float time { get { return (float)Engine.time; } }
		public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelStart); } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get; set; } = 1;
	}
}
