/*
 * Holds app-wide mutable state in static fields that any script can read or overwrite: the current
 * user id, an integer version value, a word id and a title, the server URL prefix, and several
 * string lists. The getters and setters only read or assign the matching field. Other scripts
 * append an action name to serverURL to build request URLs. The logout path in PanelMineControl
 * resets id to "0" and clears most of the lists.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GlobalVar{
	public static class UserID{
		public static string id ="0";
		public static int tzcodeVer = 1;
		public static string wordid="0";
		public static string title="0";
		/// <summary>
		/// Requests append the action name after the trailing "a=", so serverURL + "searchWord"
		/// selects the searchWord action.
		/// </summary>
		public static string serverURL="http://203.0.113.10/api.php?a=";

		/// <summary>
		/// ConfirmExit clears these ten lists on logout.
		/// </summary>
		public static List<string> idList = new List<string> ();
		public static List<string> titleList = new List<string> ();
		public static List<string> imgUrlList = new List<string>();
		public static List<string> wordIdList = new List<string> ();
		public static List<string> wordNameList = new List<string> ();
		public static List<string> wordUrlList = new List<string>();
		public static List<string> upLoadIdList = new List<string>();
		public static List<string> likesCountList = new List<string>();
		public static List<string> likesStatusList = new List<string>();
		public static List<string> upLoadUrlList = new List<string>();

		/// <summary>
		/// ConfirmExit does not clear these two lists.
		/// </summary>
		public static List<string> appreIdLIst = new List<string> ();
		public static List<string> appreImgUrlList = new List<string>();

		public static string getID(){
			return id;
		}
		public static void setID(string ids){
			id = ids;
		}

		public static int getTzcodeVer(){
			return tzcodeVer;
		}
		public static void setTzcodeVer(int tzcodeVers){
			tzcodeVer = tzcodeVers;
		}



		public static string getwordID(){
			return wordid;
		}
		public static void setwordID(string wordids){
			wordid = wordids;
		}

		public static string gettitleID(){
			return title;
		}
		public static void settitleID(string titles){
			title = titles;
		}

	}



}
