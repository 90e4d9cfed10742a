using UnityEngine;

/// <summary>
/// Push to talk: while the TalkButton is held, up to MaxWalkieTalkieDuration seconds, the
/// microphone records. On release the samples go to the other players, whose copy plays them.
/// </summary>
public class WalkieTalkie : Photon.MonoBehaviour
{
	public int frequency = 8000;

	private AudioSource audioSource;
	private AudioClip recording;
	private float recordStart;
	private bool isRecording;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		EasyButton.On_ButtonDown += On_ButtonDown;
		EasyButton.On_ButtonUp += On_ButtonUp;
	}

	void OnDisable()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	void OnDestroy()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}

	void Update()
	{
		if (isRecording && Time.realtimeSinceStartup - recordStart >= Constants.MaxWalkieTalkieDuration)
			Send();
	}

	void On_ButtonDown(string buttonName)
	{
		if (buttonName == "TalkButton" && photonView.isMine && !isRecording)
		{
			// One second longer than allowed, so the recording never ends before Send reads it.
			recording = Microphone.Start(null, false, Constants.MaxWalkieTalkieDuration + 1, frequency);
			recordStart = Time.realtimeSinceStartup;
			isRecording = true;
		}
	}

	void On_ButtonUp(string buttonName)
	{
		if (buttonName == "TalkButton" && isRecording)
			Send();
	}

	void Send()
	{
		int length = Microphone.GetPosition(null);
		Microphone.End(null);
		isRecording = false;

		if (length > 0)
		{
			float[] samples = new float[length];
			recording.GetData(samples, 0);
			photonView.RPC("PlayVoice", PhotonTargets.Others, samples, frequency);
		}
	}

	[PunRPC]
	void PlayVoice(float[] samples, int sampleFrequency)
	{
		AudioClip clip = AudioClip.Create("Voice", samples.Length, 1, sampleFrequency, false);
		clip.SetData(samples, 0);
		audioSource.clip = clip;
		audioSource.Play();
	}
}
