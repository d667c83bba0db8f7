/*
 * Fills one row of an infinite scroll list with three cells, where row Index covers positions
 * 3*Index to 3*Index+2 of GlobalVar.UserID's word lists. wordNameList gives the labels,
 * wordUrlList the images, and wordIdList the count that decides which cells show. Reload stops
 * pending loads, sets the labels and starts LoadAvatar1 to LoadAvatar3, each waiting 0.6 s before
 * downloading. With no cache lookup or default sprite, a cell keeps its previous image until the
 * download lands, and urlAva1 to urlAva3 let late results for a former index drop out. Clicks send
 * 1-based numbers to the ControlItemZiTie singleton.
 */
using RenbeVik.InfinityScrollView;
using RenbeVik.Samples;
using UnityEngine;
using UnityEngine.UI;


public class ItemZiTie : InfinityBaseItem
{
	//--------------------ZiTieItem-----------------------------
	public GameObject item1;
	public GameObject item2;
	public GameObject item3;
	public Text text1;
	public Text text2;
	public Text text3;

	public Image avatar1;
	public Image avatar2;
	public Image avatar3;
	public string id;
	public Sprite sprite1;
	public Sprite sprite2;
	public Sprite sprite3;
	private string urlAva1 = string.Empty;
	private string urlAva2 = string.Empty;
	private string urlAva3 = string.Empty;

	

	void Start()
	{
		Debug.Log ("ItemZiTie---------------start----------------------------------------------------");
	}

	#region CallingBack logic


	public override void Reload(InfinityScrollView _infinity, int _index)
    {
        
		base.Reload(_infinity, _index);
		// Cancels delayed loads started for the previous index before the new ones begin.
		StopAllCoroutines();
		Debug.Log ("ItemZiTie------------------Reload-------------------------------------------------");
        // Offline, the row keeps its old labels, images and cell visibility.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

		// Names and pictures are picked by wrapping against wordUrlList's count, which must be above zero.
		text1.text = GlobalVar.UserID.wordNameList [Index * 3 % GlobalVar.UserID.wordUrlList.Count];
		text2.text = GlobalVar.UserID.wordNameList [(Index * 3 + 1) % GlobalVar.UserID.wordUrlList.Count];
		text3.text = GlobalVar.UserID.wordNameList [(Index * 3 + 2) % GlobalVar.UserID.wordUrlList.Count];
		// Each load starts even when the image already shows, since nothing here checks a cache.
		StartCoroutine (LoadAvatar1 (GlobalVar.UserID.wordUrlList [Index * 3 % GlobalVar.UserID.wordUrlList.Count]));
		StartCoroutine (LoadAvatar2 (GlobalVar.UserID.wordUrlList [(Index * 3 + 1) % GlobalVar.UserID.wordUrlList.Count]));
		StartCoroutine (LoadAvatar3 (GlobalVar.UserID.wordUrlList [(Index * 3 + 2) % GlobalVar.UserID.wordUrlList.Count]));

		// Visibility uses wordIdList's count, while the lookups above wrap by wordUrlList's; with
		// 8 ids, row 2 shows the second cell (7 < 8) and hides the third (8 < 8 fails).
		var _count = GlobalVar.UserID.wordIdList.Count;
		if (_index * 3 + 1 < _count)
		{
			item2.SetActive(true);
		} else
		{
			item2.SetActive(false);
		}

		if (_index * 3 + 2 < _count)
		{
			item3.SetActive(true);
		} else
		{
			item3.SetActive(false);
		}
	}
		
	#endregion

	#region Action
	public void OnClick1 ()
	{
		// Buttons send 1-based numbers: row 2 sends 7, 8 and 9.
		SingletonMono<ControlItemZiTie>.Instance.OnClickItem(Index * 3 + 1);
	}

	public void OnClick2 ()
	{
		SingletonMono<ControlItemZiTie>.Instance.OnClickItem(Index * 3 + 2);
	}

	public void OnClick3 ()
	{
		SingletonMono<ControlItemZiTie>.Instance.OnClickItem(Index * 3 + 3);
	}
	#endregion

	System.Collections.IEnumerator LoadAvatar1(string path)
	{
		// The delay lets a quickly scrolled row be rebound, which stops this coroutine, before any
		// request goes out.
		yield return new WaitForSeconds(0.6f);
		// An empty URL skips the download and leaves the cell's previous sprite and recorded URL
		// as they were.
		if (path.Length > 0)
		{
			// Set only after the delay, so during the wait urlAva1 still holds the earlier URL.
			urlAva1 = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					// Results whose URL differs from the cell's recorded one are dropped.
					if (res == null || !res.url.Equals(urlAva1)) return;
					if (avatar1 != null)
					{
						avatar1.sprite = res.sprite;
						Debug.Log("第二次没有执行------图片------1---------------");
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
					// A null result changes nothing.
					if (res == null || !res.url.Equals(urlAva2)) return;
					if (avatar2 != null)
					{
						avatar2.sprite = res.sprite;
						Debug.Log("第二次没有执行------图片------2---------------");
					}
				});
		}
	}

	System.Collections.IEnumerator LoadAvatar3(string path)
	{
		yield return new WaitForSeconds(0.6f);
		if (path.Length > 0)
		{
			urlAva3 = path;
			ResourceLoaderManager.Instance.DownloadSpriteCustom(path, res =>
				{
					if (res == null || !res.url.Equals(urlAva3)) return;
					// Unity's null check skips an Image destroyed while the download ran.
					if (avatar3 != null)
					{
						avatar3.sprite = res.sprite;
						Debug.Log("第二次没有执行------图片------3---------------");
					}
				});
		}
	}
}
