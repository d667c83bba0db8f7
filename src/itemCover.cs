/*
 * Binds one cover cell of a scroll list. Its label shows the id at Index in
 * GlobalVar.UserID.idList, and its image comes from imgUrlList at Index, each list wrapped by its
 * own count. Reload shows a memory-cached sprite at once, or the default sprite while LoadAvatar
 * downloads after 0.6 s, and urlAva lets late downloads for a former index drop out. OnClickItem
 * takes the id from the label, stores it under the ziTieID preference and passes it to the
 * ControlItemZiTie singleton's updateZiTie.
 */
using System.Collections;
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;
using UnityEngine;
using UnityEngine.UI;


public class itemCover : InfinityBaseItem
{
//--------------------coverItem-----------------------------
	public InfinityScrollView itemZiTie;
	public InfinityScrollView CoverView;

	public Sprite spriteDefault;
	public Text text;
	public Image avatar;
	private string msg;
	private WWW www;
	private WWWForm form;
	private string urlAva = string.Empty;
	public override void Reload(InfinityScrollView _infinity, int _index)
	{
		base.Reload(_infinity, _index);
		Debug.Log ("itemCover---------------Reload----------------------------------------------------");
		// Stops a delayed load from the previous index so it cannot request an image this cell no
		// longer shows.
		StopAllCoroutines();
		// The two lists wrap separately: with 4 ids and 6 URLs, Index 5 shows id 1 and URL 5;
		// either list being empty throws.
		text.text = GlobalVar.UserID.idList [Index % GlobalVar.UserID.idList.Count];
		string path = GlobalVar.UserID.imgUrlList [Index % GlobalVar.UserID.imgUrlList.Count];

	
		if (string.IsNullOrEmpty(path))
		{
			avatar.sprite = spriteDefault;
			urlAva = string.Empty;
		} else
		{
			// Recorded before the cache lookup so an older pending download no longer matches.
			urlAva = path;
			Debug.Log(path);
			var sp = ResourceLoaderManager.Instance.GetMemorySprite(path);
			if (sp != null)
			{
				avatar.sprite = sp;
				Debug.Log("有执行------------itemCover---------------");
			} else
			{
				Debug.Log("没有执行--------------itemCover-------------");
				avatar.sprite = spriteDefault;
				StartCoroutine(LoadAvatar(path));
			}
		}
    }
	void Start()
	{
		Debug.Log ("itemCover---------------start----------------------------------------------------");
	}
	private void Update()
	{
	}
	IEnumerator LoadAvatar(string path)
	{
		// Rebinding within this wait stops the coroutine before any request.
		yield return new WaitForSeconds(0.6f);
		if (path.Length > 0)
		{
			urlAva = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					// Only a non-null result for the URL the cell still wants is applied.
					if (res == null || !res.url.Equals(urlAva)) return;
					if (avatar != null)
					{
						avatar.sprite = res.sprite;
						Debug.Log("第二次--------------itemCover-------------");
					}
				});
		}
	}


    public void OnClickItem(int Index)
    {
      Debug.Log("index = " + text.text);
      
        // The id is read from the label, so it is the one set by the most recent Reload.
        string _id = text.text;
        // Offline, nothing is stored and no update is requested.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        // Stored first, so the preference already holds the new id when updateZiTie runs.
        PlayerPrefs.SetString("ziTieID", _id);

        SingletonMono<ControlItemZiTie>.instance.updateZiTie(_id);
	}
}
