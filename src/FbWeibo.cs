/*
 * Registers the device with a score service and packs a game result into a hex string for sharing.
 * GetID stores the mode, score array, type and sns value in static fields, then hands the saved
 * PhoneID, or an ID fetched from the service, to a callback. ScoreEncode reads those static
 * fields, so GetID must run before it. The request body is the JSON device header from getHeader,
 * and the reply is read into the nested SearchResults classes.
 */
using System;
using System.Collections;
using JsonFx.Json;
using UnityEngine;

public class FbWeibo : KyScene
{
    public delegate void OpenUrlCallback( bool success, string id );

    class SearchResults
    {
        public string protocol;
        public string action;
        public string result;
        public string error;
        public string cause;
        public DATA data;
    }

    class DATA
    {
        public USER user;
    }

    class USER
    {
        public string id;
    }

    private class Header
    {
        public string protocol;
        public Device device;
    }

    private class Device
    {
        public string brand;
        public string identity;
        public string os_version_number;
        public string model;
        public string os_version_name;
        public string os_type;
    }

    /// <summary>
    /// Set by GetID and read by ScoreEncode, which needs SCORE to hold at least five entries.
    /// </summary>
    static int TYPE;
    static int GAMEMODE;
    static int[] SCORE;

    static string SNS = string.Empty;
    
    static string CreateIdURL = "http://scores.example/api/identity/create/";
    public static string SnsURL = "http://scores.example/share?value=002";

    /// <summary>
    /// Only identity, model and os_type carry real device values; the other fields are fixed
    /// strings.
    /// </summary>
    static string getHeader()
    {
        Device dev = new Device();
        Header head = new Header();
        head.protocol = "0.2";
        dev.brand = "NA";
        dev.identity = SystemInfo.deviceUniqueIdentifier;
        dev.model = SystemInfo.deviceModel;
        dev.os_version_name = "NA";
        dev.os_version_number = "NA";
        dev.os_type = getPlatform();
        head.device = dev;             
        return JsonWriter.Serialize( head );
    }

    static string getPlatform()
    {
        if( Application.platform == RuntimePlatform.Android )
        {
            return "android";
        }

        if( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            return "ios";
        }

        return "web";
    }

    public static string ScoreEncode()
    {
        string time = string.Empty;
        string score1 = string.Empty;
        string payload = string.Empty;

        foreach(int obj in SCORE)
        {
            Debug.Log( "[ScoreEncode] Enter : " + obj );
        }

        Debug.Log("[Header] : " + getHeader());

        // Packs decimal fields into one int printed as 8 hex digits, e.g. mode 1, type 2, SCORE[0]
        // 34, SCORE[3] 5 gives 12034005, written "00B79FD5"; the fields stay apart only while
        // SCORE[0] and SCORE[3] are below 1000 and TYPE below 10.
        time += string.Format("{0:X8}", GAMEMODE * 10000000 + TYPE * 1000000 + SCORE[0] * 1000 + SCORE[3]);
        payload += time;
        // Same scheme for the second 8 digits: SCORE[4] in millions, SCORE[2] in thousands,
        // SCORE[1] in units.
        score1 = string.Format( "{0:X8}", SCORE[4] * 1000000 + SCORE[2] * 1000 + SCORE[1]);            
        payload += score1;
        // The check value is four 2-digit hex sums over the 16 digits just appended.
        payload += sumOf4Hex(time + score1);
        payload += "&sns=" + SNS;        
        payload += "&os=" + getPlatform();

        Debug.Log("ScoreEncode :" + payload);

        return payload;
    }

    /// <summary>
    /// Sums each run of four hex digits, at most 60, so each fits two hex digits, e.g. "00B7" gives
    /// 0+0+11+7 = 18, written "12"; input shorter than 16 returns empty and characters past 16 are
    /// ignored.
    /// </summary>
    static string sumOf4Hex( string str )
    {
        int num = 0;
        string ret = string.Empty;
        
        if (str.Length < 16)
            return string.Empty;

        for (int i = 0; i < 16; ++i)
        {
            num += int.Parse(str[i].ToString(), System.Globalization.NumberStyles.HexNumber);
            
            if (i % 4 == 3)
            {
                ret += string.Format("{0:X2}", num );
                num = 0;
            }
        }

        return ret;
    }

    public static IEnumerator GetID( int gamemode, int[] score, int type, string sns, OpenUrlCallback callback )
    {
        string headerString = getHeader();
        TYPE = type;
        SNS = sns;
        SCORE = score;
        GAMEMODE = gamemode;

        // A saved PhoneID answers at once without any network request.
        if( !string.IsNullOrEmpty( KySaveData.PrefsData.PhoneID ) ) {
            Debug.Log("ID :" + KySaveData.PrefsData.PhoneID );
            callback( true, KySaveData.PrefsData.PhoneID );
        } else {            
            Hashtable postHeader = new Hashtable();
            postHeader.Add("Content-Type", "application/json");
            postHeader.Add("Content-Length", System.Text.Encoding.UTF8.GetByteCount(headerString));        
            System.Text.Encoding encoding = new System.Text.UTF8Encoding();
            Debug.Log("headerString :" + headerString);
            WWW www = new WWW( CreateIdURL, encoding.GetBytes(headerString), postHeader);
            // Yielding the WWW suspends the coroutine until the request finishes, so it has to be
            // run with StartCoroutine.
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("ID : null");
                callback( false, null );
            }
            else
            {
                SearchResults search = null;
                try
                {
                    search = JsonReader.Deserialize<SearchResults>(www.text);
                }
                catch (Exception e)
                {
                    Debug.Log("[ERROR]Unreadable reply: " + e.Message);
                }
                // Any missing level of the reply counts as failure and reports (false, null).
                if( search == null || search.data == null || search.data.user == null )
                {
                    Debug.Log("[ERROR]Service did't return the UID.");
                    callback( false, null );
                }
                else
                {                    
                    Debug.Log("ID :" + search.data.user.id );
                    callback( true, search.data.user.id );
                }
            }
        }        
    }
}
