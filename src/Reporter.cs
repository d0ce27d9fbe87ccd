/*
 * Uploads a usage report as a form POST, throttled by a next-allowed time kept in PlayerPrefs.
 * addEvent raises a static event, and each Reporter's recvRequest checks whether that request type
 * qualifies. Only one upload runs at a time, and only the latest request that arrives meanwhile is
 * kept. updateCheck must be polled: once the WWW is done, it stores the server reply as the next
 * allowed time and replays the kept request. The body holds key = value info lines plus three
 * record parts.
 */
using UnityEngine;
using System.Text;

public class Reporter
{
	/// <summary>
	/// Because the event is static, every constructed Reporter subscribes, and one addEvent call
	/// reaches the recvRequest of each of them.
	/// </summary>
	private static event report handler;

	public const int NONE_REQUEST 	= -1;
	public const int SAVE_GAME    	=  0;
	public const int END_GAME     	=  1;
	public const int NORMAL       	=  2;
    public const int PURCHASED       =  3;

	private const string RECORDNAME_SYSTEM = "RecordSystem";
	private const string RECORDNAME_GAMEDATA = "RecordGameData";
	private const string RECORDNAME_USERLOG = "RecordUserLog";
	
	private const string MANIFEST_APP_ID = "jblend_cms_outboundID";
	private const string MANIFEST_STORE_ID = "jblend_cms_appStoreID";

	private const string INFO_PARAM_UUID = "uuid";
	private const string INFO_PARAM_GAME = "game";
	private const string INFO_PARAM_GAME_VERSION = "gameVersion";
	private const string INFO_PARAM_PLATFORM = "platform";
	private const string INFO_PARAM_RESERVED = "reserved";
	private const string INFO_PARAM_APP_ID = "appFileId";
	private const string INFO_PARAM_STORE_ID = "storeId";
	public  const string INFO_PARAM_1ST_LAUNCH = "firstLaunchTime";
	private const string INFO_PARAM_DATA_LEN = "dataLen";
	private const string INFO_PARAM_ALL_CLEAR = "allClear";

	private const string DEFAULT_VALUE_GAME = "01";
	private const string DEFAULT_VALUE_GAME_VERSION = "20";
	private const string DEFAULT_VALUE_PLATFORM = "02";
	private const string DEFAULT_VALUE_RESERVED = "00";
	private const string DEFAULT_VALUE_APP_ID = "1001";
	private const string DEFAULT_VALUE_STORE_ID = "37";

	public const string STORAGE_NAME = "_meta_prilato";
	public const string STORAGE_PARAM_UUID = "uuid";
	public const string STORAGE_PARAM_1ST_LAUNCH = "firstLaunchTime";
	public const string STORAGE_PARAM_LAUNCH_TIME = "launch_time";
	public const string STORAGE_PARAM_1ST_SAVE = "_is_1st_save";
	public const string STORAGE_PARAM_1ST_EXIT = "_is_1st_exit";

	private const string INFORMATION_FILE_NAME = "information.txt";
	
	private const int LIMITED_LV = 99;
	
	private const string TEST_URL  = "http://203.0.113.10:8080/cerberus/recorder/ios/";
	private const string PROD_URL  = "http://stats.example/cerberus/recorder/ios/";
	
	/// <summary>
	/// isHandleRequest is true while a WWW is outstanding. It and the two tmp fields are changed
	/// under thisLock.
	/// </summary>
	private bool isHandleRequest = false;	
	private bool tmpAllClear = false;
	private bool isAllClear  = false;
	private int  tmpRequestType = NONE_REQUEST;
	private object thisLock = new object();
	 
	private WWW w;
	
	public Reporter() 
	{
		handler += new report(recvRequest);
	}
	
	public void addEvent(int type, bool isAllClear)
	{
		if (handler != null)
		{
			handler(type, isAllClear);
		}
	}

	private void recvRequest(int type, bool isAllClear)
	{
		lock (thisLock)
		{
			if (!isHandleRequest) 
			{
				bool isValidRequest = false;
				switch (type) 
				{
				// These checks short-circuit, so isFirstExit runs first and consumes its flag; the
				// time check runs only when that flag is not set. Unknown types leave the request
				// invalid.
				case END_GAME:		isValidRequest = isFirstExit() || isOverTimeOfUpdate();		break;
				case SAVE_GAME:		isValidRequest = isFirstSave() || isOverTimeOfUpdate();		break;
				case NORMAL:		isValidRequest = isOverTimeOfUpdate();						break;
                case PURCHASED:     isValidRequest = true;                             break;
				}
				
				if(isValidRequest)
				{
					Debug.Log("@@@@@@@@@@@@@@ [start] to send request");
					isHandleRequest = true;
					send(isAllClear);
				}
			}
			else
			{
				// While busy, a new request overwrites any earlier kept one. It is not validated
				// until it is replayed.
				Debug.Log("@@@@@@@@@@@@@@ [skip] a reqeust");
				tmpAllClear = isAllClear;
				tmpRequestType = type;
			}
		}
	}

	public void updateCheck()
	{
		// Does nothing until a request exists and its WWW reports done.
		bool finish = isFinish();
		 
		if (finish)
		{
			if (w.error != null)
			{
				Debug.Log("@@@@ network error : " + w.error);
			}
			else
			{
				Debug.Log("@@@@ network finished Uploading Screenshot : text " + w.text);
				saveNextUpdateTime(w.text);
			}
			lock (thisLock)
			{
				w = null;
				isHandleRequest = false;

				if(tmpRequestType != NONE_REQUEST)
				{
					Debug.Log("@@@@@@@@@@@@@@ [resend] a reqeust");
					// Replay goes back through addEvent and recvRequest, where it is validated
					// again. C# locks are reentrant, so taking thisLock again on the same thread
					// does not block.
					addEvent(tmpRequestType, tmpAllClear);
					tmpAllClear = false;
					tmpRequestType = NONE_REQUEST;
				}
			}
		}
	}

	private string getUrl()
	{
		return PROD_URL;
	}
	
	private void send(bool r)
	{
		doInBackground(r);
	}
	
	private bool isFirstSave()
	{
		// An unset key reads as 0, so only a stored 1 counts as a first save. Reading it clears
		// the flag, so it is true at most once.
		bool isFirstSave = getPrefBoolData(STORAGE_PARAM_1ST_SAVE);
		
		Debug.Log("PRADA >>>>> check isFirstSave " + isFirstSave);
		
		if(isFirstSave) 
		{
			putPrefData(STORAGE_PARAM_1ST_SAVE, false);
			
			return true;
		}
		
		return false;
	}
	
	private bool isFirstExit()
	{
		bool isFirstExit = getPrefBoolData(STORAGE_PARAM_1ST_EXIT);
		
		Debug.Log("PRADA >>>>> check isFirstExit STORAGE_PARAM_1ST_EXIT " + isFirstExit);
		
		if(isFirstExit) 
		{
			putPrefData(STORAGE_PARAM_1ST_EXIT, false);
			
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// A missing or unparseable stored value leaves 0, so any positive current time passes.
	/// Example: stored 5000 and now 6000 gives true.
	/// </summary>
	private bool isOverTimeOfUpdate()
	{
		long prev_timestamp = 0;
		
		long.TryParse(getPrefStringData( STORAGE_PARAM_LAUNCH_TIME ), out prev_timestamp);
		
		bool result = getCurrentTimestamp() > prev_timestamp;
		
		Debug.Log("PRADA >>>>> check launch time " + prev_timestamp + " = " + result);
		
		return result;
	}

	private byte[] getRecordData(string name)
	{
		if(name == null)
		{
			// sendInfoByGzip passes null, so each record part it sends is a single zero byte.
			return new byte[1];
		}
		
		return System.Convert.FromBase64String(PlayerPrefs.GetString(name));
	}
	
	private long getRecordSize(string recordName)
	{
		if(recordName == null)
		{
			return 0;
		}
		
		try {
			// A missing key reads as an empty string and decodes to zero bytes. Invalid base64
			// throws and is counted as 0.
			return getRecordData(recordName).Length;
		}
		catch {
			Debug.Log("[EXCEPTION]getRecordSize");
			return 0;
		}
	}

	private string genUuid()
	{
		System.Random rand = new System.Random();
		// The ID joins system language, whole seconds since this 08:00 UTC epoch, Time.time in
		// microseconds and a random number below 1e9, the last three in hex, separated by hyphens.
		System.DateTime epoch = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		double ts = (System.DateTime.UtcNow - epoch).TotalSeconds;
		string uuid = Application.systemLanguage
				 	+ "-" + string.Format("{0:X}", System.Convert.ToInt32(ts))
	                + "-" + string.Format("{0:X}", System.Convert.ToInt64(Time.time * 1000000))
	                + "-" + string.Format("{0:X}", rand.Next(1000000000));

	    Debug.Log("Generated Unique ID: " + uuid);

		return uuid;
	}

	private string getUUID()
	{
		string val = getPrefStringData(STORAGE_PARAM_UUID);
		// The ID is generated once and persisted, so later reports reuse it.
		if(val == null || val == string.Empty)
		{
			val = genUuid();
			putPrefData(STORAGE_PARAM_UUID, val);
		}
		
		return val;
	}

	private long get1stLaunchTime()
	{
		string val = getPrefStringData(STORAGE_PARAM_1ST_LAUNCH);
		
		Debug.Log("getPrefStringData STORAGE_PARAM_1ST_LAUNCH " + val);
		
		long res = 0;
		
		if(val == null || val == string.Empty)
		{
			res = getCurrentTimestamp();
			putPrefData(STORAGE_PARAM_1ST_LAUNCH, res.ToString());
		}
		else
		{
			// A malformed stored value makes long.Parse throw, which doInBackground's catch
			// receives.
			res = long.Parse(val);
		}
		Debug.Log("get1stLaunchTime " + res);
		
		return res;
	}

	private long getCurrentTimestamp()
	{
		// Seconds since 1970 on the local clock, rounded by Convert.ToInt32 and then scaled to
		// milliseconds. Example: 12.6 s becomes 13, then 13000.
		return System.Convert.ToInt32(System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds) * 1000L;
	}

	private string getRmsLen()
	{
		long len = getRecordSize(RECORDNAME_SYSTEM) + getRecordSize(RECORDNAME_GAMEDATA) + getRecordSize(RECORDNAME_USERLOG);
		
		// The total decoded size of the three records, as a decimal string.
		return len + string.Empty;
	}
	
	private string getPrefStringData(string key)
	{
		return PlayerPrefs.GetString(key);
	}
	
	private int getLongPrefData(string key)
	{
		return PlayerPrefs.GetInt(key);
	}
	
	private bool getPrefBoolData(string key)
	{
		// Any stored int other than 1 reads as false.
		return PlayerPrefs.GetInt(key) == 1 ? true : false;
	}
	
	private void putPrefData(string k, bool v)
	{
		PlayerPrefs.SetInt(k, (v) ? 1 : 0);
	}
	
	private void putPrefData(string k, string v)
	{
		PlayerPrefs.SetString(k, v);
	}
	
	private void putPrefData(string k, int v)
	{
		PlayerPrefs.SetInt(k, v);
	}
	
	private void putPrefData(string k, float v)
	{
		PlayerPrefs.SetFloat(k, v);
	}
	
	/// <summary>
	/// Ignores the key and returns defaultValue.
	/// </summary>
	private string getSystemProperty(string k, string defaultValue)
	{
		return defaultValue;
	}

	private void doInBackground(bool input)
	{
		// Stored in a field because getDeviceInfo reads it when building the info text.
		isAllClear = input;
		
		try {
		    sendInfoByGzip();		    
		}
		catch {
			Debug.Log("[EXCEPTION]doInBackground");
			// On failure the busy flag is cleared so a later request can start. A kept request is
			// not replayed from here.
			w = null;
			isHandleRequest = false;
		}
		Debug.Log("PRADA >>>>>> end of doInBackground ");
	}
	
	private bool needUploadInfo()
	{
		return isOverTimeOfUpdate() || isFirstSave() || isFirstExit();
	}
	
	/// <summary>
	/// Each entry has the form "key = value \n", with a space before the newline.
	/// </summary>
	private string addInfo(string k, string v) 			{ return k + " = " + v + " \n"; }
	private string addInfo(string k, int v)   			{ return k + " = " + v + " \n"; }
	private string addInfo(string k, float v) 			{ return k + " = " + v + " \n"; }

	private byte[] getDeviceInfo()
	{
		string res = string.Empty;
		
		res += addInfo(INFO_PARAM_UUID, getUUID());
		res += addInfo(INFO_PARAM_GAME, DEFAULT_VALUE_GAME);
		res += addInfo(INFO_PARAM_GAME_VERSION, DEFAULT_VALUE_GAME_VERSION);
		res += addInfo(INFO_PARAM_PLATFORM, DEFAULT_VALUE_PLATFORM);
		res += addInfo(INFO_PARAM_RESERVED, DEFAULT_VALUE_RESERVED);
		res += addInfo(INFO_PARAM_APP_ID, getSystemProperty(MANIFEST_APP_ID, DEFAULT_VALUE_APP_ID));
		res += addInfo(INFO_PARAM_STORE_ID, getSystemProperty(MANIFEST_STORE_ID, DEFAULT_VALUE_STORE_ID));
		res += addInfo(INFO_PARAM_1ST_LAUNCH, get1stLaunchTime() + string.Empty);
		res += addInfo(INFO_PARAM_DATA_LEN, getRmsLen());
		res += addInfo(INFO_PARAM_ALL_CLEAR, (isAllClear)?1:0);

		Debug.Log("  @@@@@@@ info : " + res);
		
		// The text is encoded with the platform's default encoding.
		return Encoding.Default.GetBytes(res);
	}
	
	private void sendInfoByGzip()
	{
		sendData( getDeviceInfo(), getRecordData(null), getRecordData(null), getRecordData(null));
	}
			
	private void sendData(byte[] info, byte[] system, byte[] data, byte[] log)
	{
		WWWForm form = new WWWForm();

	    var ftype = "application/octet-stream";
		
	    form.AddBinaryData("information", info, ftype);
	    form.AddBinaryData(RECORDNAME_SYSTEM, system, ftype);
	    form.AddBinaryData(RECORDNAME_GAMEDATA, data, ftype);
	    form.AddBinaryData(RECORDNAME_USERLOG, log, ftype);

	    // Creating a WWW with a form starts a POST. updateCheck polls it through isFinish.
	    w = new WWW(getUrl(), form);
	}
	
	
	private byte[] getSettingData()
	{
		return System.Convert.FromBase64String(PlayerPrefs.GetString("qq"));
	}
	
    private bool isFinish()
    {
        // Returns false when no request is in flight.
        return w != null ? w.isDone : false;
    }
    
    private void saveNextUpdateTime(string s)
    {
    	long nextUpdateSchedule = 0;
    	
    	try {
			// An unparseable reply stores 0, so the next isOverTimeOfUpdate check passes.
			nextUpdateSchedule = long.Parse(s);
    	}
    	catch {
    		Debug.Log("[EXCEPTION]saveNextUpdateTime");
    	}
		
		Debug.Log("PRADA" + s + " >>>>>> saveNextUpdateTime " + nextUpdateSchedule);
		
		putPrefData(STORAGE_PARAM_LAUNCH_TIME, nextUpdateSchedule.ToString());
    }
}
