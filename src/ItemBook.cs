/*
 * Fills one row of an infinite scroll list with two image cells from GlobalVar.UserID.imgUrlList,
 * where row Index covers positions 2*Index and 2*Index+1. Positions wrap and visibility is judged
 * by idList's count rather than imgUrlList's. Reload stops pending loads, shows a memory-cached
 * sprite or the default one while LoadAvatar1 or LoadAvatar2 downloads after 0.6 s, then sets
 * 1-based labels and hides the second cell past the end. urlAva1 and urlAva2 record each cell's
 * wanted URL so stale downloads are ignored. Clicks forward 1-based numbers to the ControlItemBook
 * singleton.
 */
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;
using UnityEngine;
using UnityEngine.UI;


public class ItemBook : InfinityBaseItem
{
	public GameObject item1;
	public GameObject item2;
	public Text text1;
	public Text text2;

	public Image avatar1;
	public Image avatar2;
	public Sprite spriteDefault;
	private string urlAva1 = string.Empty;
	private string urlAva2 = string.Empty;

	

	void Start()
	{
		Debug.Log ("ItemBook-------------------------------------------------------------------");
	}

	private void Update()
	{
	}

	#region CallingBack logic


	public override void Reload(InfinityScrollView _infinity, int _index)
    {
        
		base.Reload(_infinity, _index);
		// Cancels delayed loads begun for the previous index before new ones can start.
		StopAllCoroutines();
		Debug.Log ("index--------------------------" + Index);
		Debug.Log ("ItemBook------------------------Reload-------------------------------------------");
        // Offline, the row keeps its old images, labels and visibility.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
		// The wrap uses idList's count, so idList must be non-empty and imgUrlList needs at least
		// as many entries; e.g. 4 ids and Index 2 give positions 0 and 1.
		var path1 = GlobalVar.UserID.imgUrlList [Index * 2 % GlobalVar.UserID.idList.Count];
		var path2 = GlobalVar.UserID.imgUrlList [(Index * 2 + 1) % GlobalVar.UserID.idList.Count];
		if (string.IsNullOrEmpty (path1))
		{
			avatar1.sprite = spriteDefault;
			urlAva1 = string.Empty;
		} else
		{
			// Set before the lookup so any earlier download for this cell no longer matches and is
			// discarded.
			urlAva1 = path1;
			var sp = ResourceLoaderManager.Instance.GetMemorySprite(path1);
			if (sp != null)
			{
				avatar1.sprite = sp;
			} else
			{
				// The default sprite shows until the delayed download arrives.
				avatar1.sprite = spriteDefault;
				StartCoroutine (LoadAvatar1 (path1));
			}
		}

		if (string.IsNullOrEmpty (path2))
		{
			avatar2.sprite = spriteDefault;
			urlAva2 = string.Empty;
		} else
		{
			urlAva2 = path2;
			var sp = ResourceLoaderManager.Instance.GetMemorySprite(path2);
			if (sp != null)
			{
				avatar2.sprite = sp;
			} else
			{
				avatar2.sprite = spriteDefault;
				StartCoroutine (LoadAvatar2 (path2));
			}
		}

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        

		// 1-based labels: row 2 shows 5 and 6.
		text1.text = (Index * 2 + 1).ToString();
		text2.text = (Index * 2 + 2).ToString();

		var _count = GlobalVar.UserID.idList.Count;
		// With 5 ids, row 2 tests 5 < 5 and hides the second cell; row 1 tests 3 < 5 and shows it.
		if (_index * 2 + 1 < _count)
		{
			item2.SetActive(true);
		} else
		{
			item2.SetActive(false);
		}
	}
		
	#endregion

	#region Action
	public void OnClick1 ()
	{
		// The number sent matches text1, one above the 0-based position.
		SingletonMono<ControlItemBook>.Instance.OnClickItem(Index * 2 + 1);
	}

	public void OnClick2 ()
	{
		SingletonMono<ControlItemBook>.Instance.OnClickItem(Index * 2 + 2);
	}
	#endregion

	System.Collections.IEnumerator LoadAvatar1(string path)
	{
		// Waiting lets a fast-scrolled row be rebound, which stops this coroutine, before a
		// request goes out.
		yield return new WaitForSeconds(0.6f);
		if (path.Length > 0)
		{
			urlAva1 = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					// Drops null results and any result whose URL this cell no longer wants.
					if (res == null || !res.url.Equals(urlAva1)) return;
					// Skips the assignment if the Image was destroyed during the download.
					if (avatar1 != null)
					{
						avatar1.sprite = res.sprite;
						Debug.Log("加载了------我的字帖图片------1---------------");
					}
				});
		}
	}

	System.Collections.IEnumerator LoadAvatar2(string path)
	{
		yield return new WaitForSeconds(0.6f);
		if (path.Length > 0)
		{
			urlAva2 = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					if (res == null || !res.url.Equals(urlAva2)) return;
					if (avatar2 != null)
					{
						avatar2.sprite = res.sprite;
						Debug.Log("加载了------我的字帖图片------2---------------");
					}
				});
		}
	}
}
