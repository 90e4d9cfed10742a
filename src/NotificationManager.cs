/*
 * Rewards players with coins for coming back after the app has been away, using local
 * notifications from the Prime31 Android plugin. Init creates one persistent object with this
 * component. When the app pauses or quits, five notifications are scheduled at growing delays. On
 * resume, the plugin is asked to check for delivered notifications, and any pending ones are
 * cancelled. A delivered notification's extra data ("uniqueId:tag") is matched to a reward, added
 * to the stored coins, and shown in an OnGUI popup until the player taps OK. PlayerPrefs holds the
 * next unique id, the last handled id and each tag's platform notification id.
 */
using UnityEngine;
using Prime31;

public class NotificationManager : MonoBehaviour
{
	bool isRewardAvailable;
	int coinToGive;
	
	static GUISkin skin = null;
	float screenWidth,screenHeight,gridWidth,gridHeight;
	
	public NotificationManager ()
	{
		coinToGive = -1;
	}
	
	void Awake()
	{
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        // The layout grid is 2.5% of the screen width and 5% of its height. At 1280x720 that gives
        // 32 by 36 pixels, so every rectangle in OnGUI scales with the screen.
        gridWidth = screenWidth * .025f;
        gridHeight = screenHeight * .05f;
		
		isRewardAvailable = false;
		coinToGive = -1;

        // Seeds the counters on first run. Unique ids start at 1 and the last handled id starts at
        // 0, so the first delivered notification passes the "greater than" check in
        // HandleNotificationEvent.
        if(!PlayerPrefs.HasKey("NotificationID")){
			PlayerPrefs.SetInt("NotificationID",1);
		}
		
		if(!PlayerPrefs.HasKey("LastNotification")){
			PlayerPrefs.SetInt("LastNotification",0);
		}
	}
	
	public static void RegisterNotifications(){
	}
	
	static bool instantiated = false;
	
	/// <summary>
	/// Only the first call has any effect. Later calls keep the first skin, because both the object
	/// and the skin are held statically.
	/// </summary>
	public static void Init(GUISkin skinToUse)
	{
		if(!instantiated){
			instantiated = true;
			GameObject go = new GameObject();
			go.name = "NotificationManager";
			go.AddComponent<NotificationManager>();
			DontDestroyOnLoad(go);
			
			skin = skinToUse;
		}
	}
	
	public static string RandomNotificationTitle(){
		return Strings.NotificationTitles[Random.Range(0, Strings.NotificationTitles.Length)];
	}
	
	void OnEnable()
	{
		EtceteraAndroidManager.notificationReceivedEvent += HandleNotificationEvent;
	}
	
	void OnDisable()
	{
		EtceteraAndroidManager.notificationReceivedEvent -= HandleNotificationEvent;
	}
	
	void OnDestroy()
	{
		// Removing a handler that is not subscribed does nothing to a C# event, so running this
		// after OnDisable is harmless.
		EtceteraAndroidManager.notificationReceivedEvent -= HandleNotificationEvent;
	}
	
	void OnApplicationPause(bool pause)
	{
		if(pause){
			RegisterNotification();
		}else{
			// The check comes before the cancel. Delivered notifications are reported through
			// notificationReceivedEvent, and only then are the still-pending ones removed.
			EtceteraAndroid.checkForNotifications();
			UnregisterNotification();
		}
	}
	
	void OnApplicationQuit()
	{
		RegisterNotification();
	}

    void HandleNotificationEvent(string extraData)
    {
        if(extraData != null){
			
			// Expects "number:tag", as built in SetNotification. A missing ':' makes results[1]
			// throw, and a non-numeric prefix makes int.Parse throw.
			string[] results = extraData.Split(':');
			int id = int.Parse(results[0]);
			string notId = results[1];
			
			// Unique ids only grow, so a notification whose id is not above the last handled one
			// is ignored. For example, with LastNotification at 7, a second
			// "7:NotificationOneWeek" pays nothing.
			if(id > PlayerPrefs.GetInt("LastNotification")){
				coinToGive = -1;
				switch(notId){
				case "NotificationOneDay":
					coinToGive = Constants.NotificationOneDayReward;
					break;
				case "NotificationThreeDays":
					coinToGive = Constants.NotificationThreeDaysReward;
					break;
				case "NotificationOneWeek":
					coinToGive = Constants.NotificationOneWeekReward;
					break;
				case "NotificationTwoWeeks":
					coinToGive = Constants.NotificationTwoWeeksReward;
					break;
				case "NotificationOneMonth":
					coinToGive = Constants.NotificationOneMonthReward;
					break;
				default:
					coinToGive = -1;
					break;
				}
					
				if(coinToGive != -1){
					isRewardAvailable = true;
					PlayerPrefs.SetInt("Coins", coinToGive + PlayerPrefs.GetInt("Coins"));
				}
	
				// Recorded even for an unknown tag, so that id can never be rewarded later.
				PlayerPrefs.SetInt("LastNotification", id);
					
				if(LevelManager.instance != null){
					LevelManager.instance.UpdateCoins();
				}

				if (MenuManager.me != null)
				{
					MenuManager.me.menuShopManager.UpdateCoins();
				}
			}
		}
    }
	
	static void RegisterNotification(){
		SetNotification(Constants.NotificationDelayOneDay, "NotificationOneDay", Constants.NotificationOneDayReward);
		SetNotification(Constants.NotificationDelayThreeDays, "NotificationThreeDays", Constants.NotificationThreeDaysReward);
		SetNotification(Constants.NotificationDelayOneWeek, "NotificationOneWeek", Constants.NotificationOneWeekReward);
		SetNotification(Constants.NotificationDelayTwoWeeks, "NotificationTwoWeeks", Constants.NotificationTwoWeeksReward);
		SetNotification(Constants.NotificationDelayOneMonth, "NotificationOneMonth", Constants.NotificationOneMonthReward);	
	}
	
	public static void SetNotification(int delay, string id, int rewardAmount){
		// Cancels any earlier notification with the same tag and deletes its key, so the HasKey
		// check below normally passes and each tag has at most one scheduled notification.
		UnsetNotification(id);
		
		if(!PlayerPrefs.HasKey(id)){
			int uId = PlayerPrefs.GetInt("NotificationID");
			AndroidNotificationConfiguration config = new AndroidNotificationConfiguration(delay, "Tap to fight against zombies!", RandomNotificationTitle(), "Counter Assault!");
			// The current unique id is embedded and then incremented. If NotificationID is 5, this
			// sends "5:NotificationOneDay" and the next tag gets 6.
			config.extraData = uId + ":" + id;
			config.useExactTiming = true;
			config.build();
			int notId = EtceteraAndroid.scheduleNotification(config);
			
			// The platform's notification id is kept under the tag key so UnsetNotification can
			// cancel it later.
			PlayerPrefs.SetInt(id, notId);
			PlayerPrefs.SetInt("NotificationID", ++uId);
		}
	}
	
	static void UnregisterNotification(){
		UnsetNotification("NotificationOneDay");
		UnsetNotification("NotificationThreeDays");
		UnsetNotification("NotificationOneWeek");
		UnsetNotification("NotificationTwoWeeks");
		UnsetNotification("NotificationOneMonth");
	}
	
	public static void UnsetNotification(string id){
		// -1 means no notification was stored for this tag.
		int notId = PlayerPrefs.GetInt(id, -1);
		if(notId != -1){
			PlayerPrefs.DeleteKey(id);
			EtceteraAndroid.cancelNotification(notId);
		}
	}
	
	void OnGUI()
	{
        // Negative depth draws this popup above GUI drawn at depth 0.
        GUI.depth = -10;
        GUI.skin = skin;

        if(isRewardAvailable)
        {
	    	GUI.skin.label.alignment = TextAnchor.MiddleCenter;
	    	// Fonts are twice the grid height, for example 72 pixels on a 720-pixel-high screen.
	    	GUI.skin.label.fontSize = Mathf.FloorToInt(gridHeight * 2);
	    	GUI.skin.button.fontSize = Mathf.FloorToInt(gridHeight * 2);
	    	
	    	GUI.Box(new Rect(gridWidth * 5, gridHeight * 2, gridWidth * 30, gridHeight * 16), string.Empty);
	    	
	    	GUI.Label(new Rect(gridWidth * 7, gridHeight * 4, gridWidth * 26, gridHeight * 8), "WE MISSED YOU! HERE IS \n\n©" + coinToGive + "\n\n TO GET YOU BACK ON YOUR FEET!");
	    	
	    	if(GUI.Button(new Rect(gridWidth * 15, gridHeight * 14, gridWidth * 10, gridHeight * 3), "OK")){
                isRewardAvailable = false;
                coinToGive = -1;
            }
        }
        
        GUI.depth = 0;
	}
}
