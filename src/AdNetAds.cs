/*
 * Shows a banner ad that cycles through four horizontal strips of one image. LoadIconAd, started
 * from Start, fetches a new XML description and image once adTimeoutInMinutes have passed since
 * the last fetch. Otherwise it rebuilds both from a cached file and PlayerPrefs. Either path sets
 * adLoaded, which gates OnGUI. OnGUI draws the current strip and lays an invisible button over it
 * that logs the click and opens the ad's url.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using UnityEngine;

public class AdNetAds : MonoBehaviour {
	public enum AdPositions { TOP, BOTTOM, CENTER };

	public string appName;

	// Interval between updating the ads., in minutes
	public int adTimeoutInMinutes = 20;
	public bool visible = true;
	public AdPositions adPosition;

	public bool adLoaded = false;

	private float timer = 0;
	private Texture2D adTexture;
	private XmlDocument adData;
	private float pos;

	private string servicePath = "http://ads.promo-server.example/";
	private string platform = string.Empty;
	private GUIStyle cleanStyle = new GUIStyle();

	// Use this for initialization
	void Start() {
		platform = "android";
		LoadAd();
	}

	public void LoadAd() {
		StartCoroutine(LoadIconAd());
	}
	
	void OnGUI() {
		
		if(visible && adLoaded) {
			// OnGUI runs for several events a frame; the scroll moves once, on the repaint.
			if(Event.current.type == EventType.Repaint) {
				timer += Time.deltaTime;
				
				// Steps a quarter of the texture every 4 seconds: at timer 9 s, (int)(9/4)=2 gives
				// 0.5. pos then eases toward that value rather than jumping.
				float targetPos = (int)(timer / 4) / 4.0f;
				pos = Mathf.Lerp(pos,targetPos,Time.deltaTime * 8);	
			}
			
			GUI.depth = 10;
			
			// The banner is a fifth of the screen high and four times as wide, e.g. 216×864 on a
			// 1080-high screen. TOP and BOTTOM keep an eighth of its height (27) from the edge.
			int adHeight = (int)(Screen.height / 5.0f);
			int adWidth = adHeight*4;
			int adY = 0;
			if(adPosition == AdPositions.TOP) {
				adY = adHeight / 8;
			} else if(adPosition == AdPositions.CENTER) {
				adY = (Screen.height - adHeight) / 2;
			} else {
				adY = Screen.height - adHeight - adHeight / 8;
			}
			
			// Shows a 0.25-high band starting at 0.75 − pos. The Repeat wrap mode makes pos values
			// past 1 cycle back to the first strip.
			GUI.DrawTextureWithTexCoords(new Rect((Screen.width - adWidth) / 2,adY,adWidth,adHeight),adTexture, new Rect(0,0.75f - pos,1,0.25f));
			
			GUI.depth = 9;
			if(GUI.Button(new Rect((Screen.width - adWidth) / 2,adY,adWidth,adHeight),string.Empty,cleanStyle)) {
				StartCoroutine(LogClick(adData.DocumentElement.SelectSingleNode("adid").InnerText));
				Application.OpenURL(adData.DocumentElement.SelectSingleNode("url").InnerText);
			}
		}
	}
	
	private IEnumerator LogClick(string adid) {
		WWW www = new WWW(servicePath + "?app=" + appName + "&platform=" + platform + "&method=log&adid=" + adid);
		yield return www;
		
		www.Dispose();
		www = null;
	}
	
	private IEnumerator LoadIconAd() {

		// A missing key defaults to tick 0, so the first run always counts as timed out and
		// fetches.
		DateTime lastShown=new DateTime(long.Parse(PlayerPrefs.GetString("AdNetAd_" + appName,"0")));
		DateTime currentTime=DateTime.Now;

		TimeSpan span = currentTime.Subtract(lastShown);

		string fileName=Application.persistentDataPath + "/adnetad_" + appName + ".dat";

		if(span.TotalMinutes>=adTimeoutInMinutes) {
			
			// The timestamp and the cache are cleared before the request, so after a failed
			// download no ad shows until the timeout passes again.
			PlayerPrefs.SetString("AdNetAd_" + appName,currentTime.Ticks.ToString());
			PlayerPrefs.DeleteKey("AdNetAdData_" + appName);
		
			if(File.Exists(fileName)) {
				File.Delete(fileName);
			}
		
			WWW www = new WWW(servicePath + "?app=" + appName + "&platform=" + platform + "&method=getad");
			yield return www;

			if(www.error == null) {
				string data = www.text;

				adData = new XmlDocument();
				adData.XmlResolver = null;

				bool isOk = false;

				try {
					adData.LoadXml(data);
					isOk = true;
				} catch {}

				if(isOk) {
					www.Dispose();

					string assetUrl = adData.DocumentElement.SelectSingleNode("asset").InnerText;

					www = new WWW(assetUrl);
					yield return www;

					if(www.error == null) {
						try {

							Texture2D tex = new Texture2D(1024,1024,TextureFormat.RGB24,false);
							tex.wrapMode = TextureWrapMode.Repeat;

							byte[] bytes = www.bytes;
						
							tex.LoadImage(bytes);
							tex.Apply();
							adTexture = tex;
							tex = null;
						
							File.WriteAllBytes(fileName,bytes);
							bytes = null;

							// The XML is saved last, after the image is written, and adLoaded is
							// set only if every step in the try succeeds.
							PlayerPrefs.SetString("AdNetAdData_" + appName,data);	 

							adLoaded = true;
						} catch {}
					}
				}
			}
			www.Dispose();
			www = null;
		} else {
		
			if(File.Exists(fileName)) {
				try {
					byte[] bytes = File.ReadAllBytes(fileName);
						
					if(bytes != null) {
						Texture2D tex = new Texture2D(1024,1024,TextureFormat.RGB24,false);
						tex.wrapMode = TextureWrapMode.Repeat;

						tex.LoadImage(bytes);
						tex.Apply();
						adTexture = tex;
						tex = null;

						string data = PlayerPrefs.GetString("AdNetAdData_" + appName,string.Empty);

						adData = new XmlDocument();
						adData.XmlResolver = null;
						// If the saved XML is empty or invalid, LoadXml throws and the catch
						// swallows it. adLoaded then stays false.
						adData.LoadXml(data);

						adLoaded = true;
					}	
				} catch {}
			}
		}
	}

	void OnDestroy() {
		adTexture = null;		
	}
}
