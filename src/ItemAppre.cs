/*
 * Fills one row of an infinite scroll list with two image cells taken from
 * GlobalVar.UserID.appreImgUrlList, where row Index covers list positions 2*Index and 2*Index+1.
 * Reload rebinds the row. It stops pending loads, then shows a memory-cached sprite at once or the
 * default sprite while LoadAvatar1 or LoadAvatar2 fetches the image after a short delay. It then
 * sets 1-based labels and hides the second cell past the list's end. urlAva1 and urlAva2 hold the
 * URL each cell currently wants, so downloads finishing for a former index are dropped. Clicks
 * pass the 1-based number to the ControlItemAppre singleton.
 */
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;
using UnityEngine;
using UnityEngine.UI;


public class ItemAppre : InfinityBaseItem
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
		Debug.Log ("ItemAppre-------------------------------------------------------------------");
	}

	private void Update()
	{
	}

	#region CallingBack logic


	public override void Reload(InfinityScrollView _infinity, int _index)
    {
        
		base.Reload(_infinity, _index);
		// Coroutines from the row's previous index are stopped so a delayed load cannot start a
		// download for an image this row no longer shows.
		StopAllCoroutines();
		Debug.Log ("index--------------------------" + Index);
		Debug.Log ("ItemAppre------------------------Reload-------------------------------------------");
        // With no network the row is left exactly as it was, images and labels included.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
		// Positions wrap by the list's count, so an empty list throws here; e.g. Index 3 with 5
		// URLs gives positions 6%5=1 and 7%5=2.
		var path1 = GlobalVar.UserID.appreImgUrlList [Index * 2 % GlobalVar.UserID.appreImgUrlList.Count];
		var path2 = GlobalVar.UserID.appreImgUrlList [(Index * 2 + 1) % GlobalVar.UserID.appreImgUrlList.Count];
		if (string.IsNullOrEmpty (path1))
		{
			avatar1.sprite = spriteDefault;
			urlAva1 = string.Empty;
		} else
		{
			// Recorded before the cache lookup, so a still-pending download for this cell's old
			// URL fails the match in its callback and is ignored.
			urlAva1 = path1;
			var sp = ResourceLoaderManager.Instance.GetMemorySprite(path1);
			if (sp != null)
			{
				avatar1.sprite = sp;
			} else
			{
				// The default sprite covers the cell until the delayed download replaces it.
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

        

		// Labels are 1-based: row 0 shows 1 and 2, row 3 shows 7 and 8.
		text1.text = (Index * 2 + 1).ToString();
		text2.text = (Index * 2 + 2).ToString();

		var _count = GlobalVar.UserID.appreImgUrlList.Count;
		// The second cell shows only if its 0-based position exists: with 5 URLs, row 2 tests 5 <
		// 5 and hides it, since the lookups above wrap rather than stop.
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
		// Sends the same 1-based number shown in text1, not the 0-based list position.
		SingletonMono<ControlItemAppre>.Instance.OnClickItem(Index * 2 + 1);
	}

	public void OnClick2 ()
	{
		SingletonMono<ControlItemAppre>.Instance.OnClickItem(Index * 2 + 2);
	}
	#endregion

	System.Collections.IEnumerator LoadAvatar1(string path)
	{
		// The 0.6 s wait lets a row scrolled past quickly be rebound, which stops this coroutine,
		// before any request is made.
		yield return new WaitForSeconds(0.6f);
		if (path.Length > 0)
		{
			urlAva1 = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					// A result is applied only if this cell still wants that URL; a null result
					// leaves the default sprite in place.
					if (res == null || !res.url.Equals(urlAva1)) return;
					// Unity's null check also catches an Image destroyed while the download was
					// pending.
					if (avatar1 != null)
					{
						avatar1.sprite = res.sprite;
						Debug.Log("加载了------赏析图片------1---------------");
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
						Debug.Log("加载了------赏析图片------2---------------");
					}
				});
		}
	}
}
