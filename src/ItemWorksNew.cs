/*
 * Fills one row of an infinite scroll list with two cells whose images come from
 * GlobalVar.UserID.upLoadUrlList, where row Index uses positions 2*Index and 2*Index+1, wrapped by
 * the list's count. Reload stops earlier loads, takes each sprite from the memory cache or shows
 * the default while LoadAvatar1 or LoadAvatar2 downloads after 0.6 s, then sets 1-based labels and
 * hides the second cell beyond the list's end. urlAva1 and urlAva2 name the URL each cell wants
 * now, so late results for an earlier index are discarded. Clicks send 1-based numbers to the
 * ControlItemWorksNew singleton.
 */
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;
using UnityEngine;
using UnityEngine.UI;


public class ItemWorksNew : InfinityBaseItem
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
		Debug.Log ("ItemWorks-------------------------------------------------------------------");
	}

	private void Update()
	{
	}

	#region CallingBack logic


	public override void Reload(InfinityScrollView _infinity, int _index)
    {
        
		base.Reload(_infinity, _index);
		// Ends delayed loads from the row's previous binding before new ones start.
		StopAllCoroutines();
		Debug.Log ("index--------------------------" + Index);
		Debug.Log ("ItemWorks------------------------Reload-------------------------------------------");
        // Offline, the row is left untouched.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
		// An empty list throws on the wrap; with 4 URLs, Index 3 picks positions 6%4=2 and 7%4=3.
		var path1 = GlobalVar.UserID.upLoadUrlList [Index * 2 % GlobalVar.UserID.upLoadUrlList.Count];
		var path2 = GlobalVar.UserID.upLoadUrlList [(Index * 2 + 1) % GlobalVar.UserID.upLoadUrlList.Count];
		if (string.IsNullOrEmpty (path1))
		{
			avatar1.sprite = spriteDefault;
			urlAva1 = string.Empty;
		} else
		{
			// Recorded first, so a download still pending for the old URL is ignored when it
			// returns.
			urlAva1 = path1;
			var sp = ResourceLoaderManager.Instance.GetMemorySprite(path1);
			if (sp != null)
			{
				avatar1.sprite = sp;
			} else
			{
				// Shown until the delayed download replaces it.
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

        

		// Labels are 1-based: row 3 shows 7 and 8.
		text1.text = (Index * 2 + 1).ToString();
		text2.text = (Index * 2 + 2).ToString();

		var _count = GlobalVar.UserID.upLoadUrlList.Count;
		// With 4 URLs, row 1 tests 3 < 4 and shows the second cell, while row 2 tests 5 < 4 and
		// hides it.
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
		// The 1-based number matches text1.
		SingletonMono<ControlItemWorksNew>.Instance.OnClickItem(Index * 2 + 1);
	}

	public void OnClick2 ()
	{
		SingletonMono<ControlItemWorksNew>.Instance.OnClickItem(Index * 2 + 2);
	}
	#endregion

	System.Collections.IEnumerator LoadAvatar1(string path)
	{
		// A row rebound within this delay has the coroutine stopped, so no request is made for it.
		yield return new WaitForSeconds(0.6f);
		if (path.Length > 0)
		{
			urlAva1 = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					// Null results and results for a URL the cell no longer wants are skipped.
					if (res == null || !res.url.Equals(urlAva1)) return;
					// Guards against an Image destroyed during the download.
					if (avatar1 != null)
					{
						avatar1.sprite = res.sprite;
						Debug.Log("加载了------我的作品图片------1---------------");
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
						Debug.Log("加载了------我的作品图片------2---------------");
					}
				});
		}
	}
}
